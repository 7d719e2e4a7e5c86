/*
 * Checks the main menu as a player meets it: the first start and an old save, going to the photo
 * screen and back, the ad popup, the sound and vibration switches, the store and policy links, and
 * Russian texts. Each test begins on a fresh scene from GameTest and drives it through Do with
 * text commands such as "click Play" or "key Escape". It then reads components, PlayerPrefs or the
 * printed log. Calling Start() again rebuilds the scene while the PlayerPrefs file in the test
 * folder stays, so a value seen after a restart was saved to disk.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest
{
    [Fact]
    public void StartMakesANewSaveThatTheNextStartReads()
    {
        Assert.Equal(0, game.COIN.Value);
        Assert.Equal(new[] { false, true, true }, game.dataSave.itemLockList);
        Assert.Equal(1, PlayerPrefs.GetInt("version"));
        Assert.Equal(new[] { -1, -1 }, new[] { PlayerPrefs.GetInt("item_0_1"), PlayerPrefs.GetInt("item_1_1") });
        Assert.False(PlayerPrefs.HasKey("item_0_2"));
        Assert.Null(PlayerPrefsSerializer.Load<DataSave>("missing"));
        // The coin count is raised only in memory and then saved; after the restart, Engine.Reset
        // has dropped the cached PlayerPrefs, so the 70 can only come back from the file.
        game.dataSave.coin = 70;
        game.SaveProgress(game.dataSave);
        Start();
        Assert.Equal(70, game.COIN.Value);
    }

    [Fact]
    public void AVersion0SaveIsCarriedOver()
    {
        // DeleteAll also removes the version key, so the only entry left is data in the old form,
        // and the next Start has to carry it over.
        PlayerPrefs.DeleteAll();
        var locks = Enumerable.Repeat(true, 36).ToList();
        locks[7] = false; // the second tattoo of category 1 was open
        PlayerPrefsSerializer.Save("data", new DataSave { coin = 30, itemLockList = locks });
        Start();
        Assert.Equal(30, game.COIN.Value);
        Assert.Equal(1, PlayerPrefs.GetInt("version"));
        // Of the 36 locks only index 7 is open, and that turns item_1_1 from the fresh -1 into 0
        // while item_0_1 stays -1.
        Assert.Equal(new[] { -1, 0 }, new[] { PlayerPrefs.GetInt("item_0_1"), PlayerPrefs.GetInt("item_1_1") });
    }

    [Fact]
    public void PlayAnimatesTheMenuAwayAndFadesInThePhotoScreen()
    {
        Do("click Play");
        Assert.False(Shown("MainScreen"));
        Assert.Equal(1, Get<CanvasGroup>("PhotoScreen").alpha);
        // The Play button ends 1200 pixels left of its resting place at (0, -100), which the next
        // test reads back.
        Assert.Equal(new Vector2(-1200, -100), ((RectTransform)VLab.findChildObj(game.screenCanvasGroup[0].transform, "Play").transform).anchoredPosition);
        Assert.Equal(new Vector2(-450, 860), At("BackPhoto").anchoredPosition);
    }

    [Fact]
    public void BackAndEscapeReturnToTheMenuWhereEscapeQuits()
    {
        // Back on the photo screen restores the menu and slides Play back to x = 0.
        Do("click Play", "click BackPhoto");
        Assert.True(Shown("MainScreen"));
        Assert.False(Shown("PhotoScreen"));
        Assert.Equal(new Vector2(0, -100), At("Play").anchoredPosition);
        // Leaving the game screen with two tattoos placed turns off each tattoo image's holder;
        // the test checks the parent's own active flag, not the hierarchy.
        Do("click Play", "click Item0", "click Category0", "click TattooContent/0", "click TattooContent/2", "click BackGame");
        Assert.True(Shown("MainScreen"));
        Assert.All(game.gameMode.tattooImages, i => Assert.False(i.transform.parent.gameObject.activeSelf));
        // Escape steps back to the menu from both the photo screen and the game screen; only
        // Escape pressed on the menu itself calls Application.Quit, which here just sets
        // quitRequested.
        Do("click Play", "key Escape");
        Assert.True(Shown("MainScreen"));
        Do("click Play", "click Item0", "key Escape");
        Assert.True(Shown("MainScreen"));
        Assert.False(Application.quitRequested);
        Do("key Escape");
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void AnAdGivesCoinsThatAreKept()
    {
        Do("click Ads");
        Assert.Equal("View ads and get <b>50</b> coins?", Get<Text>("Message").text);
        // Do returns only what its own commands printed, so the ad line must come from the popup's
        // OK.
        Assert.Contains("Ad: rewardedVideo", Do("click PopupOk"));
        Assert.False(Shown("Popup"));
        // The 50 coins survive a restart, so the reward is saved at once.
        Start();
        Assert.Equal(50, game.COIN.Value);
    }

    [Fact]
    public void PopupCloseGivesNothing()
    {
        var printed = Do("click Ads", "click PopupClose");
        Assert.False(Shown("Popup"));
        // Closing the popup prints no ad line and leaves the starting balance of 0.
        Assert.DoesNotContain("Ad:", printed);
        Assert.Equal(0, game.COIN.Value);
    }

    [Fact]
    public void SwitchesAreSavedAndSoundOffMutes()
    {
        Do("click Sound", "click Vibro");
        Assert.Equal((0, 0), (PlayerPrefs.GetInt("SoundEnabled"), PlayerPrefs.GetInt("VibrationEnabled")));
        // With sound off, opening the game screen prints no Sound: line; the in-game switch then
        // turns sound back on, and a category tap plays again.
        Assert.DoesNotContain("Sound:", Do("click Play", "click Item0"));
        Assert.Equal("sound_off", Get<Image>("SoundSwitch").sprite.name);
        Do("click SoundSwitch");
        Assert.Equal("sound_on", Get<Image>("SoundSwitch").sprite.name);
        Assert.Contains("Sound: Sounds/menu_max", Do("click Category0"));
        // Vibration is set straight in PlayerPrefs and then read back after a restart.
        PlayerPrefs.SetInt("VibrationEnabled", 1);
        Start();
        Assert.True(Preferences.vibrationEnabled.Value);
    }

    [Fact]
    public void CameraAndLightSwitchesExcludeEachOther()
    {
        // Turning either switch on turns the other off, and both values reach PlayerPrefs at once.
        Preferences.cameraEnabled.Value = true;
        Assert.False(Preferences.lightEnabled.Value);
        Assert.Equal((1, 0), (PlayerPrefs.GetInt("CameraEnabled"), PlayerPrefs.GetInt("LightEnabled")));
        Preferences.lightEnabled.Value = true;
        Assert.False(Preferences.cameraEnabled.Value);
        Assert.Equal((0, 1), (PlayerPrefs.GetInt("CameraEnabled"), PlayerPrefs.GetInt("LightEnabled")));
    }

    [Fact]
    public void LinksOpenTheStoreSearchAndThePolicy()
    {
        Assert.Contains("OpenURL: market://search?q=pub:JalsaZo", Do("click More"));
        Assert.Contains("OpenURL: https://docs.example/privacy/bb", Do("click Policy"));
    }

    [Fact]
    public void TextsAreRussianOnARussianPhone()
    {
        // Application.systemLanguage reads CurrentUICulture at each call, so the scene is
        // restarted under ru-RU, and the culture is restored in finally for the later tests in the
        // same process.
        var culture = CultureInfo.CurrentUICulture;
        CultureInfo.CurrentUICulture = new CultureInfo("ru-RU");
        try
        {
            Start();
            Assert.Equal("Неон Татуировки\nСимулятор", Get<Text>("Title").text);
            Do("click Ads");
            Assert.Equal("Посмотреть рекламу и получить <b>50</b> монет?", Get<Text>("Message").text);
            var printed = Do("click PopupClose", "click Play", "click Item0", "click GameOk", "click Share");
            Assert.Contains("Share: Неоновые татуировки в телефоне! В приложении Неон Татуировки Симулятор #jalsazo", printed);
            // A key with no translation comes back unchanged.
            Assert.Equal("unknown", LanguageController.GetString("unknown"));
        }
        finally { CultureInfo.CurrentUICulture = culture; }
    }
}
