/*
 * Keeps app settings as static reactive bools persisted to PlayerPrefs as 1 or 0. When each
 * subscription starts, the stored value is loaded, then every change is written back. Camera and
 * light are kept mutually exclusive: switching either on clears the other.
 */
using UnityEngine;
using System;
using UniRx;
using UnityEngine.UI;


public class Preferences {

   /// <summary>
   /// These initial values stand only until the static constructor loads the stored ones.
   /// </summary>
   public static BoolReactiveProperty soundEnabled = new BoolReactiveProperty(true);
   public static BoolReactiveProperty vibrationEnabled = new BoolReactiveProperty(true);

    public static BoolReactiveProperty cameraEnabled = new BoolReactiveProperty(false);
    public static BoolReactiveProperty lightEnabled = new BoolReactiveProperty(true);

    static Preferences()
    {
        soundEnabled
            .DoOnSubscribe(() =>
            {
                // Runs before the subscription attaches, so the first value emitted and written
                // back is the loaded one. Sound, vibration and light default to on, camera to off.
                soundEnabled.Value = PlayerPrefs.GetInt("SoundEnabled", 1) > 0;
            })
            .Select(b => b ? 1 : 0)
            .Subscribe(i =>
            {
                PlayerPrefs.SetInt("SoundEnabled", i);
            });

        vibrationEnabled
            .DoOnSubscribe(() =>
            {
                vibrationEnabled.Value = PlayerPrefs.GetInt("VibrationEnabled", 1) > 0;
            })
            .Select(b => b ? 1 : 0)
            .Subscribe(i =>
            {
                PlayerPrefs.SetInt("VibrationEnabled", i);
            });

        cameraEnabled
            .DoOnSubscribe(() =>
            {
                cameraEnabled.Value = PlayerPrefs.GetInt("CameraEnabled", 0) > 0;
            })
            .Select(b => b ? 1 : 0)
            .Subscribe(i =>
            {
                PlayerPrefs.SetInt("CameraEnabled", i);
                // Example: with light on, setting the camera on stores 1 and turns light off. The
                // light handler then stores 0 and leaves the camera on. Turning the camera off
                // leaves light as it is.
                lightEnabled.Value &= !cameraEnabled.Value;
            });

        lightEnabled
            .DoOnSubscribe(() =>
            {
                lightEnabled.Value = PlayerPrefs.GetInt("LightEnabled", 1) > 0;
            })
            .Select(b => b ? 1 : 0)
            .Subscribe(i =>
            {
                PlayerPrefs.SetInt("LightEnabled", i);
                cameraEnabled.Value &= !lightEnabled.Value;
            });
    }
	
}
