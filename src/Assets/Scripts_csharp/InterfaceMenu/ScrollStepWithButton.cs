/*
 * Pages a horizontal strip by a fixed number of items per button click. Each click computes an
 * item-aligned target offset and stores it in `xRectPos`, whose subscription tweens the strip's
 * anchored x. The ScrollRect's normalized position decides which buttons are interactable.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UniRx;

public class ScrollStepWithButton : MonoBehaviour {

    [Header ("UI")]
    public ScrollRect scrollRect;
    public HorizontalOrVerticalLayoutGroup layoutGroup;
    public RectTransform rect;
    public Button leftBtn;
    public Button rightBtn;
    /// <summary>
    /// Width of one item; together with the layout spacing it forms the step pitch.
    /// </summary>
    public float itemSize;

    [Header("Параметры")]
    public FloatReactiveProperty xRectPos;
    public int itemCount;
    public float widthRect;
    CompositeDisposable dis;

    [Header("Настройки")]
    public int showItemCount = 4;

    // Use this for initialization
    void OnEnable ()
    {
        dis = new CompositeDisposable();
        if (!layoutGroup) 
            layoutGroup = GetComponent<HorizontalOrVerticalLayoutGroup>();
        if (!rect)
            rect = GetComponent<RectTransform>();

        // Reads child count and width at the end of the first frame, once layout has run.
        Observable.EveryEndOfFrame().Take(1).Subscribe(_ =>
        {
            itemCount = rect.childCount;
            widthRect = rect.rect.width;
        }).AddTo(dis);

        leftBtn.OnClickAsObservable().Subscribe(_ =>
        {
            btnLeftRight(true);
        }).AddTo(dis);
        rightBtn.OnClickAsObservable().Subscribe(_ =>
        {
            btnLeftRight(false);
        }).AddTo(dis);

        xRectPos.Subscribe(x =>
        {
            // `xRectPos` is a positive offset, so the strip moves to its negative over 0.3 s.
            rect.DOAnchorPosX(-x, 0.3f);
        }).AddTo(dis);

        scrollRect.OnValueChangedAsObservable().Subscribe(_ =>
        {
            // Positions within 0.01 of either end count as being at that end.
            if (scrollRect.horizontalNormalizedPosition <= 0.01f)
            {
                leftBtn.interactable = false;
                rightBtn.interactable = true;
            }
            else
           if (scrollRect.horizontalNormalizedPosition >= 0.99f)
            {
                leftBtn.interactable = true;
                rightBtn.interactable = false;
            }
            else
            {
                leftBtn.interactable = true;
                rightBtn.interactable = true;
            }
        }).AddTo(dis);
        
    }

    void btnLeftRight(bool isLeft)
    {
        VSound.Play(isLeft ? "swoosh_lf" : "swoosh_rt");
        // Example: itemSize 100, spacing 20, 4 items gives a step of 480. An anchored x of -250
        // gives offset 250 and remainder 10, so right goes to 720 and left goes to -240.
        float sizeStep = showItemCount * (itemSize + layoutGroup.spacing);
        float offset = -rect.anchoredPosition.x;//смещение ленты от нуля
        float f = offset % (itemSize + layoutGroup.spacing);
        float posX = -f + offset + (isLeft ? -sizeStep : sizeStep);

        // The tiny random amount makes each value differ from the previous one, since
        // ReactiveProperty skips equal values and the tween would then not restart.
        xRectPos.Value = posX + UnityEngine.Random.Range(0f,0.0001f);


    }
    private void OnDisable ()
    {
        dis.Clear();
    }

}
