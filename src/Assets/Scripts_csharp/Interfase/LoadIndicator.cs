/*
 * Drives a spinner that rotates continuously while two circle images take turns filling and
 * draining.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UniRx;
using System;

public class LoadIndicator : MonoBehaviour {

    public Transform indicatorTrans;
    public List<Image> circleL;
    public float timeRotation = 0.5f;
    public float timeFill = 1;

    Tweener tween;
    CompositeDisposable dis;

    private void OnEnable ()
    {
        dis = new CompositeDisposable();
        indicatorTrans.localRotation = Quaternion.identity;
        circleL[0].fillAmount = 0;
        circleL[1].fillAmount = 0;
        // One full turn every `timeRotation` seconds at constant speed, repeating forever until
        // OnDisable kills it.
        tween = indicatorTrans.DOLocalRotate(Vector3.back * 360, timeRotation, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1);
        // StartWith fires the first cycle immediately. With timeFill 1, circle 0 fills from 0 to 1
        // s, then circle 1 drains from 1 to 2 s, and the next cycle starts at 2 s.
        Observable.Interval(TimeSpan.FromSeconds(timeFill * 2)).StartWith(0).Subscribe(_ =>
        {
           circleL[0].DOFillAmount(1,timeFill).SetEase(Ease.Linear).OnComplete(() => {

               circleL[0].fillAmount = 0;
               circleL[1].fillAmount = 1;
               circleL[1].DOFillAmount(0, timeFill).SetEase(Ease.Linear);
           });

        }).AddTo(dis);

    }

    private void OnDisable ()
    {
        tween.Kill();
        dis.Clear();
    }
}
