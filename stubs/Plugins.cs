// Stand-ins for the phone's plug-ins (not rebuilt): AdMob, Android toasts and sharing, Android permissions (the user taps
// Allow) and LukeWaffel's gallery picker (the newest picture under persistentDataPath).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public class AdmobController
{
    public static AdmobController Instance { get; } = new AdmobController();
    public void SceneLoading() { }
}

public class AndroidExtras : MonoBehaviour
{
    public void showToast(string text) => Console.WriteLine("Toast: " + text);
    public void shareTextWithImage(string text, string path) => Console.WriteLine("Share: " + text + " " + path);
}

public enum AndroidPermission { READ_EXTERNAL_STORAGE, WRITE_EXTERNAL_STORAGE }

public static class UniAndroidPermission
{
    internal static readonly HashSet<AndroidPermission> granted = new HashSet<AndroidPermission>();
    public static bool IsPermitted(AndroidPermission permission) => granted.Contains(permission);

    public static void RequestPremission(AndroidPermission permission, Action onAllow = null, Action onDeny = null)
    {
        Console.WriteLine("Permission: " + permission);
        // Every request is granted at once, and onAllow runs before RequestPremission returns. On
        // a device the answer arrives only after the user responds to the dialog.
        granted.Add(permission);
        onAllow?.Invoke();
    }
}

namespace LukeWaffel.AndroidGallery
{
    public class Singleton<T> where T : new()
    {
        public static T Instance { get; } = new T();
    }

    public class AndroidGallery
    {
        Sprite sprite;

        public void OpenGallery(Action callback)
        {
            var dir = new DirectoryInfo(Application.persistentDataPath);
            var file = dir.Exists ? dir.EnumerateFiles("*", SearchOption.AllDirectories).Where(f => f.Extension == ".png" || f.Extension == ".jpg").OrderByDescending(f => f.LastWriteTimeUtc).FirstOrDefault() : null;
            if (file == null) { Debug.Log("Gallery: the pick was cancelled"); return; }
            var texture = new Texture2D(2, 2) { name = file.Name };
            texture.LoadImage(File.ReadAllBytes(file.FullName));
            sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            callback();
        }

        public Sprite GetSprite() => sprite;
    }
}
