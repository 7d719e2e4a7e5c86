/*
 * Runs a tattoo-placement screen. A category button opens a pad of tattoo buttons built from
 * game.db. Clicking a tattoo either starts an ad popup or places the sprite on the next free image
 * from a fixed pool. OnEnable creates two subscription groups, and SetStart wires streams that
 * keep the alpha slider, a selection frame and fades in step with whichever image tattooImage
 * points to. Gestures can retarget tattooImage, and a 0.05 s timer tweens the frame onto it. btnOk
 * switches to the final screen, and OnDisable clears both groups and the sounds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using UniRx;
using DG.Tweening;

public class GameMode : MonoBehaviour
{
    public Game game;

    [Header("UI")]
    public Image tattooImage;

    public Slider sliderAlpha;

    public Button okBtn;

    [Header("Ресурсы Объекты")]
    public GameObject tattooItemPrefab;

    public RectTransform tattooContentRect;

    public GameObject tattooMainObj;

    public GameObject categoryObj;

    public GameObject finalObj;

    public GameObject btnSettingObj;

    public GameObject alphaSliderObj;

    [Header("Параметры Настройки")]
    public int tattooNum;

    public int categoryNum;

    /// <summary>
    /// Shows or hides the alpha slider panel through its subscription in SetStart; btnAlpha toggles
    /// it and TattooHide resets it to false.
    /// </summary>
    public BoolReactiveProperty isShowAlpha;

    /// <summary>
    /// Set true by btnOk and false by SetStart; its subscription fades the selection image out
    /// while it is true.
    /// </summary>
    public BoolReactiveProperty isFinalScreen;

    /// <summary>
    /// Holds the slider and isShowAlpha subscriptions from SetStart until OnDisable clears them.
    /// </summary>
    CompositeDisposable dis;

    /// <summary>
    /// Holds click subscriptions of the currently spawned tattoo buttons; it is cleared before each
    /// rebuild so destroyed buttons stop reacting.
    /// </summary>
    CompositeDisposable disBtn;

    [Header("Update1")]
    public List<Image> tattooImages;

    public RectTransform selectRect;

    public Image selectImage;

    /// <summary>
    /// Both groups are recreated on each enable because OnDisable clears them, and SetStart adds to
    /// dis, so it has to run after.
    /// </summary>
    void OnEnable()
    {
        dis = new CompositeDisposable();
        disBtn = new CompositeDisposable();
        SetStart();
    }

    void SetStart()
    {
        // Resets to the category view: the tattoo pad slides down, the category pad slides up, and
        // every placed tattoo is hidden.
        SetActivePad(tattooMainObj, false);
        okBtn.gameObject.SetActive(true);
        SetActivePad(categoryObj, true);
        finalObj.SetActive(false);
        TattooHide(false);
        isFinalScreen.Value = false;

        //AlphaChanger
        sliderAlpha.OnValueChangedAsObservable().Subscribe(x => tattooImage.color = new Color(1, 1, 1, x)).AddTo(dis);

        isShowAlpha.Subscribe(alphaSliderObj.SetActive).AddTo(dis);

        categoryObj.SetActive(true);

        // A gesture event carrying a transform retargets tattooImage to that transform's child
        // named Image.
        VGesture.selectTransEvent.TakeUntilDisable(this).Subscribe(t => { tattooImage = VLab.findChildObj(t, "Image").GetComponent<Image>(); });

        // ObserveEveryValueChanged polls the field, so any reassignment, from gestures, TattooShow
        // or TattooHide, copies the image's alpha into the slider and shows the frame only if that
        // image is active.
        this.ObserveEveryValueChanged(x => x.tattooImage).TakeUntilDisable(this).Subscribe(img =>
        {
            sliderAlpha.value = img.color.a;
            selectRect.gameObject.SetActive(img.gameObject.activeInHierarchy);
        });

        var timeMove = 0.05f;

        // Every 0.05 s the frame is tweened over 0.05 s to the image's position and its parent's
        // rotation, so it trails a dragged image.
        Observable.Interval(TimeSpan.FromSeconds(timeMove)).TakeUntilDisable(this).Subscribe(_ =>
        {

            selectRect.DORotate(tattooImage.rectTransform.parent.rotation.eulerAngles, timeMove);
            selectRect.DOMove(tattooImage.rectTransform.position, timeMove);

            var widthHeight = (float)tattooImage.sprite.texture.width / tattooImage.sprite.texture.height;


            // The base 400 by 500 is scaled by the parent's x scale, then one axis shrinks by
            // aspect: a 200x100 texture gives ratio 2 and a 400 by 250 frame at scale 1, and a
            // 100x200 texture gives 0.5 and 200 by 500.
            var v2 = new Vector2(400, 500)*tattooImage.rectTransform.parent.localScale.x;

            if (widthHeight > 1) v2.y /= widthHeight;
            if (widthHeight < 1) v2.x *= widthHeight;

            selectRect.DOSizeDelta(v2, timeMove);
        });

        VGesture.countTouchEvent.TakeUntilDisable(this).Subscribe(x =>
        {
            // The frame shows only while no touch is counted and fades out during touches.
            selectImage.DOFade(x == 0 ? 1 : 0, 0.1f);
        });

        isFinalScreen.TakeUntilDisable(this).Subscribe(b => { selectImage.DOFade(b ? 0 : 1, 0.5f); });
    }

    void SetActivePad(GameObject obj, bool b)
    {
        var time = 0.3f;

        // Slides the pad to y 210 when shown or -300 when hidden, over 0.3 s.
        obj.GetComponent<RectTransform>().DOAnchorPosY(b ? 210 : -300, time);
    }

    void TattooShow()
    {
        // Takes the first inactive pool image and moves it to the end of its siblings so it draws
        // on top.
        var t = tattooImages.FirstOrDefault(x => !x.gameObject.activeInHierarchy);
        t.transform.SetAsLastSibling();
        tattooImage = t;
        tattooImage.sprite = game.db.TattooCategories[categoryNum].tattooList[tattooNum];
        // Only a hidden slot is reset: its parent is activated at scale 1, 200 units up, unrotated
        // and opaque, and the slider is set to 1.
        if (!tattooImage.transform.parent.gameObject.activeSelf) {

        	selectRect.gameObject.SetActive(true);

        	btnSettingObj.SetActive(true);

            tattooImage.transform.parent.gameObject.SetActive(true);
            tattooImage.color = Color.white;

            tattooImage.transform.parent.localScale = Vector3.one;
            tattooImage.transform.parent.localPosition = Vector3.up * 200;
            tattooImage.transform.parent.localRotation = Quaternion.identity;
            tattooImage.transform.localRotation = Quaternion.identity;

            sliderAlpha.value = 1;
        }
    }

    /// <summary>
    /// isBtn false hides every pool parent; true hides only the current one. Shared controls hide
    /// when all were cleared or none remain active, and after a button hide tattooImage moves to
    /// the last active image.
    /// </summary>
    public void TattooHide(bool isBtn)
    {
        if (!isBtn)
            tattooImages.ForEach(x => x.transform.parent.gameObject.SetActive(false));
        
        tattooImage.transform.parent.gameObject.SetActive(false);
        if (!isBtn || tattooImages.All(x=>!x.gameObject.activeInHierarchy)) {
	        btnSettingObj.SetActive(false);
            isShowAlpha.Value = false;
            selectRect.gameObject.SetActive(false);
        }

        if (isBtn)
        {
            if (tattooImages.Any(x => x.gameObject.activeInHierarchy))
                tattooImage = tattooImages.LastOrDefault(x => x.gameObject.activeInHierarchy);
        }
    }

    public void btnFlip()
    {
        VSound.Play("flip");
        // A y angle of 90 or more counts as flipped, so the image turns back to 0, otherwise to
        // 180, in 0.2 s.
        if (tattooImage.transform.localRotation.eulerAngles.y >= 90)
            tattooImage.transform.DOLocalRotate(Vector3.zero, 0.2f);
        else
            tattooImage.transform.DOLocalRotate(Vector3.up * 180, 0.2f);
    }

    public void btnAlpha()
    {
        isShowAlpha.Value = !isShowAlpha.Value;
        VSound.Play(isShowAlpha.Value ? "op" : "op_off");
    }

    public void btnOk()
    {
        VSound.Play("click_game");
        // Hides editing controls and both pads before showing the final panel.
        okBtn.gameObject.SetActive(false);
        btnSettingObj.SetActive(false);
        SetActivePad(tattooMainObj, false);
        SetActivePad(categoryObj, false);
        finalObj.SetActive(true);
        isFinalScreen.Value = true;
    }

    public void btnShowCategory(int num)
    {
        categoryNum = num;

        if (categoryNum != -1) VSound.Play("menu_max");
        else VSound.Play("menu_min");

        // -1 means going back: the pads swap without rebuilding the list.
        if (categoryNum == -1)
        {

            SetActivePad(tattooMainObj, false);
            SetActivePad(categoryObj, true);
            return;
        }

        // Old buttons are destroyed, the scroll content returns to its start, and their
        // subscriptions are disposed.
        VLab.destroyAllChild(tattooContentRect);
        tattooContentRect.anchoredPosition = Vector2.zero;
        disBtn.Clear();

        for (int i = 0; i < game.db.TattooCategories[categoryNum].tattooBtnSpriteList.Count; i++)
        {
            var o = VLab.spawnObj(tattooItemPrefab, tattooContentRect);
            var b = o.GetComponent<Button>();

            VLab.findChildObj(o.transform, "icon").GetComponent<Image>().sprite = game.db.TattooCategories[categoryNum].tattooBtnSpriteList[i];

            var lockObj = VLab.findChildObj(o.transform, "lockTattoo");

            // The lock marker shows when the stored value under item_<category>_<index> is
            // nonzero; a missing key reads as 0, unlocked.
            lockObj.SetActive(PlayerPrefs.GetInt("item_" + categoryNum + "_" + i, 0) != 0);
            // ii copies i so each handler keeps its own index rather than the shared loop
            // variable.
            var ii = i;
            b.OnClickAsObservable().Subscribe(_ =>
            {
                VSound.Play("click_game");

                // Only a stored -1 starts the ad flow; any other value places the tattoo.
                if (PlayerPrefs.GetInt("item_" + categoryNum + "_" + ii, 0) == -1)
                {
                    game.adsDisposible.Clear();
                    game.rxPopup.init(3);
                    // On the popup's first result the popup hides, the key is set to 0, progress
                    // is saved and the lock marker is refreshed.
                    game.rxPopup.getResult.Take(1).Select(r => r == ShowResult.Finished).Subscribe(_1 =>
                    {
                        game.rxPopup.gameObject.SetActive(false);

                        PlayerPrefs.SetInt("item_" + categoryNum + "_" + ii, 0);
                        game.SaveProgress(game.dataSave);
                        lockObj.SetActive(PlayerPrefs.GetInt("item_" + categoryNum + "_" + ii, 0) != 0);

                    }).AddTo(game.adsDisposible);
                }
                else
                {
                    // With every pool image active there is no free slot, so a localized max_item
                    // toast shows and nothing is placed.
                    if (tattooImages.All(x => x.gameObject.activeInHierarchy))
                    {
                    	GetComponent<AndroidExtras>().showToast(LanguageController.GetString("max_item"));
                        return;
                    }

                    tattooNum = ii;
                    TattooShow();
                }
            }).AddTo(disBtn);
        }

        SetActivePad(tattooMainObj, true);
        SetActivePad(categoryObj, false);
    }


    void OnDisable()
    {
        // Clearing both groups ends their subscriptions; the TakeUntilDisable streams end on their
        // own.
        dis.Clear();
        disBtn.Clear();

        VSound.StopAllSounds();
        VSound.DestroyAllSounds();
    }

}
