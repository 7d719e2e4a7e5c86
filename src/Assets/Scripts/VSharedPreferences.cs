/*
 * Copies four stored flags from PlayerPrefs into the reactive Preferences. A stored value above
 * zero means on, and only the camera flag defaults to off.
 */
using UnityEngine;

public class VSharedPreferences : MonoBehaviour
{
    public void init()
    {
        Preferences.soundEnabled.Value = PlayerPrefs.GetInt("SoundEnabled", 1) > 0;
        Preferences.vibrationEnabled.Value = PlayerPrefs.GetInt("VibrationEnabled", 1) > 0;
        Preferences.cameraEnabled.Value = PlayerPrefs.GetInt("CameraEnabled", 0) > 0;
        Preferences.lightEnabled.Value = PlayerPrefs.GetInt("LightEnabled", 1) > 0;
    }
}
