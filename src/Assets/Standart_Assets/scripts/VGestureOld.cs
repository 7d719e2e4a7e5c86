/*
 * Binds the Image's pointer observables in `OnEnable` and disposes of them in `OnDisable`. Pointer
 * 0 down records the press point. In local mode it also records `targetRect`'s position, rotation
 * and scale. Drag moves `targetRect` by the pointer offset in the image's local space in local
 * mode, and only publishes world values otherwise. Per-pointer `Pairwise` streams keep the current
 * and previous drag event in `points` and `pointsOld`, which drive rotation while two touches are
 * down. A zipped two-pointer stream logs the angle between successive finger vectors.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using System;

public class VGestureOld : MonoBehaviour
{
    Image image;
    Camera camera;
    
    [Header("Настройки")]
    public bool isLocal = true;
    public float minScale = 0.1f;
    public float maxScale = 10f;

    [Header("Объекты")]
    public RectTransform targetRect;

    [Header("Параметры")]
    public Vector3ReactiveProperty downPointV3;
    public Vector3ReactiveProperty upPointV3;
    public Vector3ReactiveProperty dragPointV3;
    public Vector3ReactiveProperty deltaDragV3;
    public Vector3 targetDownPoint;
    public Vector3 targetRotationV3;
    public Vector3 targetScaleV3;

    CompositeDisposable dis;
    PointerEventData[] points;
    PointerEventData[] pointsOld;

    void Awake()
    {
        image = GetComponent<Image>();
        camera = Camera.main;
        dis = new CompositeDisposable();
        points = new PointerEventData[2];
        pointsOld = new PointerEventData[2];
    }

    void OnEnable()
    {

        // Only the first pointer sets the press point and the target snapshot.
        image.OnPointerDownAsObservable().Where(x => x.pointerId == 0).Subscribe(_ =>
        {
            if (isLocal) 
            {
                downPointV3.Value = image.transform.InverseTransformPoint(camera.ScreenToWorldPoint(Input.mousePosition));
                targetDownPoint = targetRect.localPosition;
                targetRotationV3 = targetRect.localRotation.eulerAngles;
                targetScaleV3 = targetRect.localScale;
            }
            else 
            {
                downPointV3.Value = camera.ScreenToWorldPoint(Input.mousePosition);
            }
        }).AddTo(dis);

        // `Pairwise` emits only from the second drag event of a pointer, so `points[0]` stays null
        // until then.
        image.OnDragAsObservable().Where(x => x.pointerId == 0).Pairwise().Subscribe(x =>
        {
            points[0] = x.Current;
            pointsOld[0] = x.Previous;
        }).AddTo(dis);

        image.OnDragAsObservable().Where(x => x.pointerId == 1).Pairwise().Subscribe(x =>
        {
            points[1] = x.Current;
            pointsOld[1] = x.Previous;
        }).AddTo(dis);


        // `Zip` pairs the nth drag of pointer 0 with the nth of pointer 1. `Pairwise` then
        // compares consecutive pairs, and the result is only printed.
        Observable.Zip(
            image.OnDragAsObservable().Where(x => x.pointerId == 0),
            image.OnDragAsObservable().Where(x => x.pointerId == 1),
            (id0, id1) => new { id0, id1 }).Pairwise().Subscribe(x => 
        {
            var a = x.Current.id0.position - x.Current.id1.position;
            var b = x.Previous.id0.position - x.Previous.id1.position;
            var ac = Vector2.Angle(a, b);
            print(a + "_____" + b + "____ " + ac);
        }).AddTo(dis);

        // This handler reads `Input.mousePosition` for every pointer id, not the event position.
        image.OnDragAsObservable().Subscribe(_ =>
        {
            if (isLocal)
            {
                deltaDragV3.Value = image.transform.InverseTransformPoint(camera.ScreenToWorldPoint(Input.mousePosition)) - downPointV3.Value;
                dragPointV3.Value = image.transform.InverseTransformPoint(camera.ScreenToWorldPoint(Input.mousePosition));
                // The target follows the offset from the press: saved (10,0) with an offset of
                // (5,2) places it at (15,2).
                targetRect.localPosition = targetDownPoint + deltaDragV3.Value;
            }
            else
            {
                deltaDragV3.Value = camera.ScreenToWorldPoint(Input.mousePosition) - downPointV3.Value;
                dragPointV3.Value = camera.ScreenToWorldPoint(Input.mousePosition);
            }            
        }).AddTo(dis);

        image.OnDragAsObservable().Where(x => Input.touchCount >= 2).Subscribe(_ => 
        {
            // Skips until both pointers have produced paired drag events.
            if (points[0] == null || points[1] == null)
            {
                return;
            }

            // Seeds the previous events from the current ones on the first two-finger pass.
            if (pointsOld[0] == null || pointsOld[1] == null) 
            {
                pointsOld[0] = points[0];
                pointsOld[1] = points[1];
                return;
            }

            if (isLocal) 
            {
                var zAngle = Mathf.Atan2(points[0].position.y - points[1].position.y, points[0].position.x - points[1].position.x) * Mathf.Rad2Deg;

                var vec = points[1].position - points[0].position;
                var vecOld = pointsOld[1].position - pointsOld[0].position;
                var ag = Vector2.Angle(vec, vecOld);
                // The absolute angle of the line from pointer 1 to pointer 0 is added to the
                // rotation saved at press time.
                targetRect.localRotation = Quaternion.Euler(new Vector3(0, 0, targetRotationV3.z + zAngle));
            }
        }).AddTo(dis);

        // The release point is in image-local or world coordinates to match the press point in the
        // same mode.
        image.OnPointerUpAsObservable().Subscribe(_ =>
        {
            if (isLocal)
            {
                upPointV3.Value = image.transform.InverseTransformPoint(camera.ScreenToWorldPoint(Input.mousePosition));
            }
            else
            {
                upPointV3.Value = camera.ScreenToWorldPoint(Input.mousePosition);
            }
        }).AddTo(dis);
    }

    void OnDisable()
    {
        // `Clear` disposes of every subscription, and the next `OnEnable` creates them again.
        dis.Clear();
    }
}
