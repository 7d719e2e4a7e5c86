/*
 * Saves the screen area under a RectTransform as a PNG, then either passes the file and a text to
 * the Android share call or shows a saved toast. Both public methods wait for one end-of-frame
 * signal before capturing, so ReadPixels reads the finished frame and not one still being drawn.
 */
using System.IO;
using UnityEngine;
using UniRx;

public class Share : MonoBehaviour
{
    public void OnShareTextWithImage(string text, string name, RectTransform rect)
    {
        Observable.EveryEndOfFrame().Take(1).Subscribe(_ =>
        {
            var path = Path.Combine(Application.temporaryCachePath, name + ".png");
            Capture(rect, path);
            GetComponent<AndroidExtras>().shareTextWithImage(text, path);
        });
    }

    public void OnSaveImage(string dir, string name, RectTransform rect)
    {
        Observable.EveryEndOfFrame().Take(1).Subscribe(_ =>
        {
            // The path is plain concatenation, so dir must carry its own separators and name its
            // extension, as in "/Photos/" and "a.png".
            Capture(rect, Application.persistentDataPath + dir + name);
            GetComponent<AndroidExtras>().showToast(LanguageController.GetString("saved"));
        });
    }

    // Снимок области экрана под rect в PNG
    void Capture(RectTransform rect, string path)
    {
        var min = rect.TransformPoint(rect.rect.min);
        var max = rect.TransformPoint(rect.rect.max);
        var texture = new Texture2D((int)(max.x - min.x), (int)(max.y - min.y));
        texture.ReadPixels(new Rect(min.x, min.y, texture.width, texture.height), 0, 0);
        texture.Apply();
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllBytes(path, texture.EncodeToPNG());
    }
}
