/*
 * Turns pointer events on the attached Image into positions in that image's local space and
 * publishes them as reactive properties. Pointer down stores the start point and time. Each drag
 * updates the current point, the offset from the start, and the elapsed time. Pointer up publishes
 * the final offset, the release point and the total duration. Positions come from
 * `Input.mousePosition`, not from the event data.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using DG.Tweening;
using UnityEngine.EventSystems;
using System;

public class TouchPad : MonoBehaviour
{
    private Image image;
    public Camera camera;
    public Vector3ReactiveProperty downPointV3;
    public Vector3ReactiveProperty upPointV3;
    public Vector3ReactiveProperty dragPointV3;
    public Vector3ReactiveProperty deltaDragV3;
    public Vector3ReactiveProperty deltaV3;
    public FloatReactiveProperty timeDrag;
    public float timeDeltaDrag;

    void Awake()
    {
        image = GetComponent<Image>();
        // `tDown` is captured by all three handlers, so down, drag and up share one start time.
        float tDown = 0;

        image.OnPointerDownAsObservable().Subscribe(_ =>
        {
            tDown = Time.time;
            timeDeltaDrag = 0;
            // Screen to world through the camera, then into the image's local space, so results do
            // not depend on where the image sits or how it is rotated or scaled.
            downPointV3.Value = image.transform.InverseTransformPoint(camera.ScreenToWorldPoint(Input.mousePosition));
        });

        image.OnDragAsObservable().Subscribe(_ =>
        {
            deltaDragV3.Value = image.transform.InverseTransformPoint(camera.ScreenToWorldPoint(Input.mousePosition)) - downPointV3.Value;
            dragPointV3.Value = image.transform.InverseTransformPoint(camera.ScreenToWorldPoint(Input.mousePosition));
            // `timeDeltaDrag` is a plain field updated live; `timeDrag` notifies only on release.
            // A press at 2.0 s released at 2.5 s gives 0.5.
            timeDeltaDrag = Time.time - tDown;
        });

        image.OnPointerUpAsObservable().Subscribe(_ =>
        {
            deltaV3.Value = image.transform.InverseTransformPoint(camera.ScreenToWorldPoint(Input.mousePosition)) - downPointV3.Value;
            upPointV3.Value = image.transform.InverseTransformPoint(camera.ScreenToWorldPoint(Input.mousePosition));
            timeDrag.Value = Time.time - tDown;
            timeDeltaDrag = 0;
        });
    }
}
