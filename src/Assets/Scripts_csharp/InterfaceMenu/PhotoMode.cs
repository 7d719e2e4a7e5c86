/*
 * Runs a photo screen that shows either the live camera, a captured screenshot or a gallery
 * picture inside `frame`. OnEnable starts `game.webCamera2` and subscribes to the camera's
 * `isPlaying` flag and to `isPhoto`, which together decide which buttons are visible and which
 * camera-button sprite is used. While the camera plays, the camera button hides screen canvas
 * group 1, reads the whole screen into a texture and shows it as a sprite in `frame`. When the
 * camera is stopped, the same button restarts it. The gallery button loads a device image into
 * `frame` once storage permission is held.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UniRx;
using LukeWaffel.AndroidGallery;

public class PhotoMode : MonoBehaviour {

    public Game game;
    public Button cameraBtn;
    public Button okBtn;
    public Button galleryBtn;
    public Button switchCamBtn;
    public Button rotationBtn;
    public Image frame;
    public GameObject loadObj;
    public List<Sprite> trashSpriteCam;
    public SpriteState trashState1;
    public SpriteState trashState2;
    /// <summary>
    /// Holds every subscription made in OnEnable; OnDisable clears it, so enabling the object again
    /// does not stack duplicate handlers.
    /// </summary>
    CompositeDisposable dis;

    /// <summary>
    /// Set true right after a camera capture, and false when the camera restarts or a gallery image
    /// is loaded.
    /// </summary>
    public BoolReactiveProperty isPhoto;

    [Header ("Update1")]
    public BoolReactiveProperty isBlue;
    public Button blueBtn;
    public List<Sprite> blueBtnSprites;
    public Color blueFilterColor;
    CompositeDisposable disRead;
    /// <summary>
    /// Keeps the last captured sprite so that Create can destroy it and its texture before
    /// replacing it, which stops repeated captures from piling up textures.
    /// </summary>
    Sprite photoSprite;

	void Update () {
        // Polled each frame because a gallery image makes `frame` active while `isPhoto` stays
        // false, and no subscription reacts to that case.
        okBtn.gameObject.SetActive((isPhoto.Value || frame.gameObject.activeInHierarchy) && !game.webCamera2.isPlaying.Value);
        blueBtn.gameObject.SetActive((isPhoto.Value || frame.gameObject.activeInHierarchy) && !game.webCamera2.isPlaying.Value);
	}

    private void OnEnable ()
    {
        dis = new CompositeDisposable();

        disRead = new CompositeDisposable();

        // Activates the camera object when it is inactive, otherwise calls PlayCamera(true) on the
        // object that is already active.
        if (!game.webCamera2.gameObject.activeSelf)
            game.webCamera2.gameObject.SetActive(true);
        else
            game.webCamera2.PlayCamera(true);
        frame.gameObject.SetActive(false);

        isPhoto.Value = false;


        game.webCamera2.isPlaying.Subscribe(b =>
        {
                okBtn.gameObject.SetActive(!b && isPhoto.Value);
            blueBtn.gameObject.SetActive(!b && isPhoto.Value);
        }).AddTo(dis);

        game.webCamera2.isPlaying.Subscribe(b =>
        {
            // The switch button is shown only while the camera plays, and never when `isOneCam` is
            // set.
            switchCamBtn.gameObject.SetActive(b && !game.webCamera2.isOneCam);
        }).AddTo(dis);
        

        game.webCamera2.isPlaying.Subscribe(b =>
        {
            // The rotation button needs both the camera and `isPhoto` to be off, so both flags are
            // observed and each handler reads the other flag's current value.
            rotationBtn.gameObject.SetActive(!b && !isPhoto.Value);
        }).AddTo(dis);
        isPhoto.Subscribe(b =>
        {
            rotationBtn.gameObject.SetActive(!b && !game.webCamera2.isPlaying.Value);
        }).AddTo(dis);


        game.webCamera2.isPlaying.Subscribe(b =>
        {
            // Index 1 of `trashSpriteCam` is used when the camera is stopped and index 0 when it
            // plays, so the list needs at least two sprites.
            if (!b)
            {
                cameraBtn.spriteState = trashState2;
                cameraBtn.image.sprite = trashSpriteCam[1];
            }
            else
            {
                cameraBtn.spriteState = trashState1;
                cameraBtn.image.sprite = trashSpriteCam[0];
            }
        }).AddTo(dis);


        cameraBtn.OnClickAsObservable().Subscribe(_ =>
        {
            VSound.Tap();
            if (game.webCamera2.isPlaying.Value)
            {
                game.webCamera2.isPlaying.Value = false;
                frame.gameObject.SetActive(false);
                frame.transform.localPosition = Vector3.zero;
                frame.transform.localScale = Vector3.one;
                frame.transform.localRotation = Quaternion.identity;
                // Alpha 0 keeps canvas group 1 out of the screenshot. TakePhoto reads pixels at
                // the end of this frame, before the two-frame timer restores the alpha and
                // deactivates the camera.
                game.screenCanvasGroup[1].alpha = 0;
                TakePhoto();
                Observable.TimerFrame(2).Subscribe(__ =>
               {
                   game.screenCanvasGroup[1].alpha = 1;
                   game.webCamera2.gameObject.SetActive(false);
               });
                // Set before the sprite exists; the sprite arrives a frame or more later through
                // Create.
                isPhoto.Value = true;
            }
            else
            {
                frame.gameObject.SetActive(false);
                game.webCamera2.gameObject.SetActive(true);
                game.webCamera2.PlayCamera(true);
                isPhoto.Value = false;

            }
        }).AddTo(dis);

        okBtn.OnClickAsObservable().Subscribe(_ =>
        {
            VSound.Tap();
            // The OK button is only visible once a photo or gallery image is framed and the camera
            // has stopped.
            game.changeScreen(game.screenCanvasGroup[2], game.screenCanvasGroup[1], 1);
        }).AddTo(dis);


        galleryBtn.OnClickAsObservable().Subscribe(_ =>
        {
            VSound.Tap();
            frame.transform.localPosition = Vector3.zero;
            frame.transform.localScale = Vector3.one;
            frame.transform.localRotation = Quaternion.identity;
            // If permission is not yet held, this returns false and the grant callback opens the
            // gallery itself, so the gallery is not opened twice.
            if (!RequestPermission()) return;
            Singleton<AndroidGallery>.Instance.OpenGallery(ImageLoaded);
        }).AddTo(dis);

        switchCamBtn.OnClickAsObservable().Subscribe(_ =>
        {
            VSound.Tap();
            game.webCamera2.SwitchCamera(!game.webCamera2.ifFrontCam);
        }).AddTo(dis);

        rotationBtn.OnClickAsObservable().Subscribe(_ =>
        {
            VSound.Tap();
            // Truncates the z angle to a whole multiple of 90 and tweens 90 degrees below it. For
            // example, z=0 gives -90, z=270 gives 180, and z=130 mid-tween snaps to 90 and gives
            // 0.
            frame.transform.DOLocalRotate(Vector3.forward * ((((int)frame.transform.localRotation.eulerAngles.z) / 90) * 90 - 90), 0.2f);
        }).AddTo(dis);

        blueBtn.OnClickAsObservable().Subscribe(_ =>
        {
            VSound.Tap();
            isBlue.Value = !isBlue.Value;
        }).AddTo(dis);

        isBlue.Subscribe(b =>
        {
            // The tint multiplies the frame image's colours; blueBtnSprites[1] marks the filter as
            // on.
            frame.color = b ?  blueFilterColor : Color.white;
            blueBtn.image.sprite = blueBtnSprites[b ? 1 : 0];
        }).AddTo(dis);

    }

    void TakePhoto()
    {
        // Waits for end of frame so the screen is fully rendered, then reads all pixels into a
        // screen-sized texture. Apply uploads them to the GPU before the sprite is built.
        Observable.EveryEndOfFrame().Take(1).SelectMany(_ =>
        {
            return Observable.Return(new Texture2D(Screen.width, Screen.height));
        }).Do(t =>
        {
            t.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        }).Do(t =>
        {
            t.Apply();
        }).Subscribe(t =>
        {
            StartCoroutine(Create(t));
        });
    }

  IEnumerator  Create(Texture2D texture)
    {
        yield return new WaitForEndOfFrame();
        // Only sprites made here are tracked; the gallery sprite set in ImageLoaded is not
        // destroyed by this branch.
        if (photoSprite)
        {
            Destroy(photoSprite.texture);
            Destroy(photoSprite);
        }
        // The pivot is at bottom-left and the rect spans the full texture.
        frame.sprite = photoSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0,0));
        frame.gameObject.SetActive(true);
    }

    public void ImageLoaded()
    {
        // Called back by OpenGallery. It stops the camera and clears `isPhoto`, so the rotation
        // button shows and Update shows the OK and filter buttons.
        game.webCamera2.PlayCamera(false);
        isPhoto.Value = false;
        frame.gameObject.SetActive(true);

        frame.sprite = Singleton<AndroidGallery>.Instance.GetSprite();

    }

    public bool RequestPermission()
    {
        // Returns true only if permission is already held. Otherwise it starts the request, opens
        // the gallery from the grant callback, and returns false.
        if (UniAndroidPermission.IsPermitted(AndroidPermission.READ_EXTERNAL_STORAGE)) return true;
        bool rtn = false;
        UniAndroidPermission.RequestPremission(
          AndroidPermission.READ_EXTERNAL_STORAGE,
          () => {
              Singleton<AndroidGallery>.Instance.OpenGallery(ImageLoaded);
          },
          () => {
              rtn = false;
          }
          );
        return rtn;
    }

    private void OnDisable ()
    {
        dis.Clear();
        disRead.Clear();
    }

}
