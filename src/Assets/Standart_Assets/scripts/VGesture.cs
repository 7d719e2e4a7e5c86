/*
 * Moves, rotates and scales a target transform from pointer callbacks, tracking up to two pointers
 * by id 0 and 1. Begin drag records each finger's starting world point plus the target's position,
 * z rotation and x scale. `OnDrag` tweens the target with DOTween. One finger moves it by its
 * travel. Two fingers move it by the midpoint, rotate it by the change in angle between the
 * fingers, and scale it by the change in their distance. `Vector3.zero` in a slot means no
 * pointer, and end drag resets the slot to that. In multi mode a press retargets to the nearest
 * `VGesture`. Static subjects announce the selection and touch counts.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using System.Linq;
using UniRx;
using System;

public class VGesture : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler, IBeginDragHandler, IEndDragHandler
{
    Camera camera;

    [Header("Настройки")]
    public float timeMove = 0.2f;
    public float minScale = 0.2f;
    public float maxScale = 2f;
    public float sensitivityScale = 0.1f;
    public bool isMoveX = true;
    public bool isMoveY = true;
    public bool isRotation = true;
    public bool isScale = true;

    [Header("Параметры")]
    public Vector3 transformDownPosition;
    public Vector3 transformDownRotation;
    public float transformDownScale;

    [Header("Инфо")]
    public Vector3[] pointsV3;
    public Vector3[] pointsStartV3;

    CompositeDisposable dis;

    /// <summary>
    /// These subjects are static, so every instance publishes into the same streams.
    /// </summary>
    public static Subject<Transform> selectTransEvent = new Subject<Transform>();
    public static Subject<int> countTouchEvent = new Subject<int>();

    [Header("Update1")]
    public bool isMultMode;
    public Transform editTrans;

    void Awake()
    {
        dis = new CompositeDisposable();
        camera = Camera.main;
        pointsV3 = new Vector3[2];
        pointsStartV3 = new Vector3[2];
        editTrans = transform;
    }

    public void OnPointerDown(PointerEventData e)
    {
        // Only the first pointer retargets, and only while fewer than two touches are down.
        if (isMultMode && e.pointerId==0 && Input.touchCount<2) 
        {
            var transList = FindObjectsOfType<VGesture>().ToList();
            // A search radius of 1000 world units: if nothing is closer, `editTrans` is left
            // unchanged.
            var distance = 1000f;
            Transform nearTrans = null;
            var p = Pos(e);
            for (int i = 0; i < transList.Count; i++)
            {
                if (Vector3.Distance(p, transList[i].transform.position) < distance)
                {
                    distance = Vector3.Distance(p, transList[i].transform.position);
                    nearTrans = transList[i].transform;
                }
            }
            if (nearTrans != null) 
            {
                editTrans = nearTrans;
                selectTransEvent.OnNext(nearTrans);
            }
        }

        countTouchEvent.OnNext(Input.touchCount);
    }

    public void OnBeginDrag(PointerEventData e)
    {
        if (e.pointerId == 0)
        {
            pointsStartV3[0] = Pos(e);
            transformDownPosition = editTrans.position;
            transformDownRotation = editTrans.localRotation.eulerAngles;
            transformDownScale = editTrans.localScale.x;
        }
        if (e.pointerId == 1)
        {
            // When a second finger starts mid-drag, the first finger's start is moved to its
            // current point. Its travel so far is folded into `transformDownPosition`, so the
            // switch to midpoint moves keeps the object in place. Example: start (1,1), now (3,1),
            // saved x 5 becomes 7 and start becomes (3,1).
            pointsStartV3[1] = Pos(e);
            if (pointsStartV3[0] != Vector3.zero)
            {
                transformDownPosition += pointsV3[0] - pointsStartV3[0];
                pointsStartV3[0] = pointsV3[0];
            }
        }
    }

    public void OnDrag(PointerEventData e)
    {
        if (e.pointerId == 0)
        {
            pointsV3[0] = Pos(e);
        }
        if (e.pointerId == 1)
        {
            pointsV3[1] = Pos(e);
        }

        if (isMoveX || isMoveY)
        {
            Vector3 startPoint = Vector3.zero;

            // A slot exactly at world zero reads as empty, so these three branches pick one-finger
            // or two-finger movement.
            if (pointsStartV3[0] != Vector3.zero && pointsStartV3[1] == Vector3.zero)
            {
                startPoint = pointsStartV3[0];

                // Target = finger + saved position − finger start; with saved x 5, start 1 and
                // finger at 3 the tween heads to 7 over `timeMove`.
                if (isMoveX) editTrans.DOMoveX(Pos(e).x + transformDownPosition.x - startPoint.x, timeMove);
                if (isMoveY) editTrans.DOMoveY(Pos(e).y + transformDownPosition.y - startPoint.y, timeMove);
            }
            if (pointsStartV3[1] != Vector3.zero && pointsStartV3[0] == Vector3.zero)
            {
                startPoint = pointsStartV3[1];

                if (isMoveX) editTrans.DOMoveX(Pos(e).x + transformDownPosition.x - startPoint.x, timeMove);
                if (isMoveY) editTrans.DOMoveY(Pos(e).y + transformDownPosition.y - startPoint.y, timeMove);
            }
            if (pointsStartV3[0] != Vector3.zero && pointsStartV3[1] != Vector3.zero)
            {
                // With two fingers the midpoint of the starts is the reference, compared with the
                // current midpoint below.
                startPoint = (pointsStartV3[0] + pointsStartV3[1]) * 0.5f;

                if (isMoveX) editTrans.DOMoveX((pointsV3[0].x + pointsV3[1].x) * 0.5f + transformDownPosition.x - startPoint.x, timeMove);
                if (isMoveY) editTrans.DOMoveY((pointsV3[0].y + pointsV3[1].y) * 0.5f + transformDownPosition.y - startPoint.y, timeMove);
            }
        }

        // Rotation and scale need both slots filled and at least two real touches.
        if (Input.touchCount >= 2 && pointsV3[1] != Vector3.zero && pointsV3[0] != Vector3.zero)
        {
            if (isRotation)
            {
                var rotZ = Mathf.Atan2(pointsV3[0].y - pointsV3[1].y, pointsV3[0].x - pointsV3[1].x) * Mathf.Rad2Deg;
                // The start angle is subtracted so only the twist since begin drag is added to the
                // saved z. Moving from 0° to 30° adds 30.
                var rotThis = Mathf.Atan2(pointsStartV3[0].y - pointsStartV3[1].y, pointsStartV3[0].x - pointsStartV3[1].x) * Mathf.Rad2Deg;
                editTrans.DOLocalRotate(new Vector3(0, 0, transformDownRotation.z + rotZ - rotThis), timeMove);
            }

            if (isScale)
            {
                // Uniform scale from the saved x: saved 1, start distance 2, now 4, sensitivity
                // 0.1 gives 1.2, then clamped to the range minScale to maxScale.
                var scale = transformDownScale + (Vector2.Distance(pointsV3[0], pointsV3[1]) - Vector2.Distance(pointsStartV3[0], pointsStartV3[1])) * sensitivityScale;
                editTrans.DOScale(Mathf.Clamp(scale, minScale, maxScale), timeMove);
            }
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // Waits one frame so `Input.touchCount` no longer counts the lifted finger;
        // `TakeUntilDisable` drops the report if the object is disabled first.
        Observable.TimerFrame(1).TakeUntilDisable(this).Subscribe(_ =>
        {
            countTouchEvent.OnNext(Input.touchCount);
        });
    }

    public void OnEndDrag(PointerEventData e)
    {
        // Resetting both arrays to zero marks the slot empty for the branch tests in `OnDrag`.
        if (e.pointerId == 0)
        {
            pointsV3[0] = Vector3.zero;
            pointsStartV3[0] = Vector3.zero;
        }
        if (e.pointerId == 1)
        {
            pointsV3[1] = Vector3.zero;
            pointsStartV3[1] = Vector3.zero;
        }
    }

    Vector3 Pos(PointerEventData e)
    {
        // `e.position` is a 2D screen point, so it is converted with z 0.
        return camera.ScreenToWorldPoint(e.position);
    }
}
