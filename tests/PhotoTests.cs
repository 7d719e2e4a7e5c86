/*
 * Checks the photo screen and the shop items: taking and replacing camera photos, loading the
 * newest picture from the data folder, buying or unlocking items, dragging the photo, and the hit
 * testing and animation of menu widgets. Tests write their input pictures into the per-test folder
 * from GameTest and send down, move and up commands with a finger number and screen coordinates.
 * Results are read from components, from the data entry saved in PlayerPrefs and from printed
 * lines such as permission requests.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PhotoTests : GameTest
{
    [Fact]
    public void CameraTakesAPhotoThenGoesBackToLive()
    {
        Do("click Play", "click Camera");
        var frame = Get<Image>("Frame");
        // The photo's texture matches the screen, which here is always 1080 by 1920.
        Assert.Equal((Screen.width, Screen.height), (frame.sprite.texture.width, frame.sprite.texture.height));
        Assert.True(Shown("PhotoOk") && Shown("Blue"));
        Assert.False(Shown("WebCamera"));
        Do("click Blue");
        Assert.Equal(new Color(0.5f, 0.7f, 1), frame.color);
        // A second Camera click drops the photo and returns to the live camera.
        Do("click Camera");
        Assert.False(Shown("Frame"));
        Assert.True(game.webCamera2.isPlaying.Value);
        Do("click SwitchCam");
        Assert.Equal("front", ((WebCamTexture)Get<RawImage>("WebCamera").texture).deviceName);
        var first = frame.sprite;
        // A new photo destroys the earlier texture, so the texture's implicit bool turns false,
        // and the frame gets a different sprite.
        Do("click Camera");
        Assert.False(first.texture);
        Assert.True(frame.sprite && frame.sprite != first);
    }

    [Fact]
    public void GalleryAsksOnceAndTheNewestPictureFillsTheFrame()
    {
        foreach (var (file, size) in new[] { ("old.jpg", 5), ("new.png", 3) })
        {
            // Each file is dated as many minutes back as its width: old.jpg five minutes and
            // new.png three. So new.png, with a width of 3, is the newest.
            File.WriteAllBytes(Path.Combine(dir, file), new Texture2D(size, 2).EncodeToPNG());
            File.SetLastWriteTimeUtc(Path.Combine(dir, file), DateTime.UtcNow.AddMinutes(-size));
        }
        var printed = Do("click Play", "click Gallery", "click Gallery");
        // The permission is asked for on the first Gallery click only.
        Assert.Single(Regex.Matches(printed, "Permission: READ_EXTERNAL_STORAGE"));
        Assert.Equal(3, Get<Image>("Frame").sprite.texture.width);
        Do("click Rotate");
        // Rotate turns the frame by -90 degrees, which reads back as 270 and is compared to one
        // decimal.
        Assert.Equal(270, At("Frame").localRotation.eulerAngles.z, 1);
    }

    [Fact]
    public void ItemsOpenFreeForCoinsOrAfterAnAd()
    {
        Do("click Play", "click Item1");
        Assert.StartsWith("Not enough <b>100</b> coins.", Get<Text>("Message").text);
        // Buying leaves 0 coins at a price of 100, so the two OKs on the shortage popup must
        // together have raised the balance from 0 to 100.
        Do("click PopupOk", "click Item1", "click PopupOk", "click Item1");
        Assert.Equal("Buy the selected item for <b>100</b> coins?", Get<Text>("Message").text);
        Do("click PopupOk");
        Assert.Equal(0, game.COIN.Value);
        // The unlock is checked in the data saved to PlayerPrefs, not only in memory.
        Assert.False(((DataSave)PlayerPrefsSerializer.Load("data")).itemLockList[1]);
        Do("click Item2");
        Assert.Equal("Open new element for viewing ads?", Get<Text>("Message").text);
        Do("click PopupOk");
        Assert.False(game.dataSave.itemLockList[2]);
        Assert.False(Shown("Item2/lock"));
        // An item that is already bought opens the game screen directly.
        Do("click Item1");
        Assert.True(Shown("GameScreen"));
    }

    [Fact]
    public void PhotoTouchRecordsTheFingerAndMovesTheFrame()
    {
        // Finger 0 goes from (540, 1060) to (600, 1100), a delta of (60, 40).
        Do("click Play", "down PhotoTouch 0 540 1060", "move PhotoTouch 0 600 1100", "up PhotoTouch 0");
        var pad = Get<TouchPad>("PhotoTouch");
        Assert.Equal(Vector3.zero, pad.downPointV3.Value);
        Assert.Equal(new Vector3(60, 40), pad.deltaV3.Value);
        Assert.Equal(2, pad.timeDrag.Value, 1);
        Assert.Equal(new Vector3(60, 140), Get<VGestureOld>("PhotoTouch").targetRect.localPosition);
    }

    [Fact]
    public void WidgetsRefuseATransparentTapSpinSoundAndGo()
    {
        Assert.False(Shown("Banner"));
        Assert.Contains("Sound: Sounds/menu_max", Do("click Logo"));
        var play = Get<Image>("Play").sprite.texture;
        // With pixel (50, 50) of the Play texture fully transparent the tap is refused and the
        // menu stays; making the pixel white again lets the tap through.
        play.SetPixel(50, 50, new Color(1, 1, 1, 0));
        Assert.Contains("Tap refused", Do("click Play"));
        Assert.True(Shown("MainScreen"));
        play.SetPixel(50, 50, Color.white);
        // wait 0.1 advances time, so the loading indicator has turned and its first circle is
        // partly filled.
        Do("click Play", "wait 0.1");
        var load = Get<LoadIndicator>("Loading");
        Assert.NotEqual(0, load.indicatorTrans.localRotation.eulerAngles.z, 0);
        Assert.InRange(load.circleL[0].fillAmount, 0.1f, 0.99f);
    }
}
