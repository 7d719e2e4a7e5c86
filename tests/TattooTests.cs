/*
 * Checks the game screen, where tattoos are picked from categories, placed, moved by fingers and
 * edited, and the result is then shared or saved as a picture. The constructor has already clicked
 * Play and the first item, so every test starts on the game screen. Finger commands name the
 * touched object, a finger number and screen coordinates. The tests read back tattoo transforms,
 * the selection marker and the game mode's image list, and AssertShareAreaPng checks that each
 * written picture is 1000 by 1200.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TattooTests : GameTest
{
    const string OpenCategory0 = "click Category0";

    public TattooTests() => Do("click Play", "click Item0");

    [Fact]
    public void ACategoryListsItsTattoosAndTheButtonsStepIt()
    {
        // Category 1 holds four tattoos; its second one is locked and its first is open.
        Do("click Category1");
        var content = At("TattooContent");
        Assert.Equal(4, content.childCount);
        Assert.Equal("icon_1_3", Get<Image>("TattooContent/3/icon").sprite.name);
        Assert.True(Shown("TattooContent/1/lockTattoo"));
        Assert.False(Shown("TattooContent/0/lockTattoo"));
        // Opening a category raises the tattoo list to 210 and lowers the categories to -300;
        // TattooBack puts the categories back at 210.
        Assert.Equal((210f, -300f), (At("Tattoos").anchoredPosition.y, At("Categories").anchoredPosition.y));
        Assert.False(Get<Button>("Left").interactable);
        // Right scrolls the list by one 640-pixel step and enables Left; Left brings it back to 0.
        Do("click Right");
        Assert.Equal(-640, content.anchoredPosition.x, 0);
        Assert.True(Get<Button>("Left").interactable);
        Do("click Left");
        Assert.Equal(0, content.anchoredPosition.x, 0);
        Do("click TattooBack");
        Assert.Equal(210, At("Categories").anchoredPosition.y);
    }

    [Fact]
    public void TapsPlaceUpToThreeTattoos()
    {
        Do(OpenCategory0, "click TattooContent/0", "click TattooContent/2", "click TattooContent/3");
        Assert.Equal(new[] { "tattoo_0_0", "tattoo_0_2", "tattoo_0_3" }, game.gameMode.tattooImages.Select(i => i.sprite.name));
        Assert.All(game.gameMode.tattooImages, i => Assert.True(i.gameObject.activeInHierarchy));
        // A fourth tap, with three tattoos already placed, gives a toast instead of a tattoo.
        Assert.Contains("Toast: You can not add more!", Do("click TattooContent/0"));
    }

    [Fact]
    public void ALockedTattooOpensAfterAnAdAndStaysOpen()
    {
        Do(OpenCategory0, "click TattooContent/1");
        Assert.Equal("Open new element for viewing ads?", Get<Text>("Message").text);
        Assert.Contains("Ad: rewardedVideo", Do("click PopupOk"));
        Assert.False(Shown("TattooContent/1/lockTattoo"));
        Do("click TattooContent/1");
        Assert.Equal("tattoo_0_1", game.gameMode.tattooImage.sprite.name);
        // After a restart the tattoo opened by the ad is still open, so the unlock was saved.
        Start();
        Do("click Play", "click Item0", OpenCategory0);
        Assert.False(Shown("TattooContent/1/lockTattoo"));
    }

    [Fact]
    public void FingersMoveTurnAndScaleATattooWithinItsBounds()
    {
        // The drag of (+100, -100) leaves the tattoo at the finger's end point.
        Do(OpenCategory0, "click TattooContent/0", "down Tattoo1 0 540 1160", "move Tattoo1 0 640 1060", "up Tattoo1 0");
        var tattoo = At("Tattoo1");
        Assert.Equal(new Vector3(640, 1060), tattoo.position);
        // Finger 1 comes down and lifts without moving, so the position follows only finger 0's
        // 100-pixel move.
        Do("down Tattoo1 0 640 1060", "move Tattoo1 0 740 1060", "down Tattoo1 1 940 1060", "move Tattoo1 1 940 1060", "up Tattoo1 1", "up Tattoo1 0");
        Assert.Equal(new Vector3(740, 1060), tattoo.position);
        // The line between the fingers turns from (200, 0) to (200, 200), which gives the 45
        // degrees asserted below.
        Do("down Tattoo1 0 540 1060", "down Tattoo1 1 740 1060", "move Tattoo1 0 540 1060", "move Tattoo1 1 740 1260");
        Assert.Equal(45, tattoo.localRotation.eulerAngles.z, 1);
        Assert.Equal(2, tattoo.localScale.x, 3);
        Do("move Tattoo1 1 560 1060", "up Tattoo1 1", "up Tattoo1 0");
        Assert.Equal(0.2, tattoo.localScale.x, 3);
    }

    [Fact]
    public void TouchSelectsTheNearestTattooAndTheSettingsActOnIt()
    {
        // The touch is sent to Tattoo2, yet the first image is selected and dragged: selection
        // goes by distance to the touch point, not by the touched object.
        Do(OpenCategory0, "click TattooContent/0", "click TattooContent/2", "down Tattoo2 0 540 1160", "move Tattoo2 0 840 1160", "up Tattoo2 0");
        var images = game.gameMode.tattooImages;
        Assert.Same(images[0], game.gameMode.tattooImage);
        Assert.Equal(new Vector3(840, 1160), At("Select").position);
        // The touch at (560, 1160) picks images[1], 20 pixels away at (540, 1160), over images[0],
        // which the drag moved 300 pixels right.
        Do("down Tattoo2 0 560 1160", "up Tattoo2 0");
        Assert.Same(images[1], game.gameMode.tattooImage);
        Assert.Equal(new Vector3(540, 1160), At("Select").position);
        // Flip turns the selected tattoo 180 degrees about y, and the Alpha slider sets its
        // color's alpha; Remove then hides it, and the selection falls back to the first image.
        Do("click Flip");
        Assert.Equal(180, images[1].transform.localRotation.eulerAngles.y, 1);
        Do("click AlphaBtn");
        Get<Slider>("Alpha").value = 0.3f;
        Assert.Equal(0.3f, images[1].color.a);
        Do("click Remove");
        Assert.False(Shown("Tattoo2"));
        Assert.Same(images[0], game.gameMode.tattooImage);
    }

    [Fact]
    public void GameOkShowsFinalAndHidesTheSelection()
    {
        Do(OpenCategory0, "click TattooContent/0", "click GameOk");
        Assert.True(Shown("Final"));
        Assert.False(Shown("GameOk") || Shown("Settings"));
        // The selection marker is hidden by zero alpha, not by deactivation.
        Assert.Equal(0, Get<Image>("Select").color.a);
    }

    [Fact]
    public void ShareHandsTheTextAndAPictureOfShareAreaOn()
    {
        var printed = Do("click GameOk", "click Share");
        // The captured group is the path of the shared PNG, which is then checked to be 1000 by
        // 1200.
        var share = Regex.Match(printed, "Share: Neon tattoos in the phone! In the app Neon Tattoo gun Simulator #jalsazo https://link.example/app (.+png)");
        Assert.True(share.Success);
        AssertShareAreaPng(share.Groups[1].Value);
        Assert.Equal(1, Get<CanvasGroup>("Final").alpha);
    }

    [Fact]
    public void SaveAsksOnceAndWritesAPictureOfShareArea()
    {
        var printed = Do("click GameOk", "click Save", "click Save");
        // Two saves ask for the write permission once but show two toasts, and the files go to a
        // folder inside the data folder.
        Assert.Single(Regex.Matches(printed, "Permission: WRITE_EXTERNAL_STORAGE"));
        Assert.Equal(2, Regex.Matches(printed, "Toast: Saved").Count);
        Assert.All(Directory.GetFiles(Path.Combine(dir, "Neon Tattoo gun Simulator"), "*.png"), AssertShareAreaPng);
    }
}
