/*
 * Acts as a raycast filter so a UI Image only takes clicks where its sprite pixel has non-zero
 * alpha. It converts the screen point to a pixel in the sprite's texture rect and tests that
 * pixel's alpha.
 */
using UnityEngine;
using UnityEngine.UI;
[RequireComponent(typeof(RectTransform))]
[RequireComponent(typeof(Image))]

public class CustomShapeButton : MonoBehaviour, ICanvasRaycastFilter
{

    Image _image;
    Sprite _sprite;
    void Start()
    {
        _image = GetComponent<Image>();
    }

    public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
    {
        // The sprite is read again on every call, so sprite swaps are followed; `_image` is only
        // set once Start has run.
        _sprite = _image.sprite;
        RectTransform t = (RectTransform)transform;
        Vector2 localPositon;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(t, sp, eventCamera, out localPositon);
        // Moves the origin from the pivot to the bottom-left corner. For example, with pivot 0.5
        // and width 200, a local x of -100 becomes 0.
        Vector2 relativePosition = new Vector2(localPositon.x + t.pivot.x * t.rect.width, localPositon.y + t.pivot.y * t.rect.height);
        Rect spriteRect = _sprite.textureRect;
        Rect rect = t.rect;

        int x = 0, y = 0;
        switch (_image.type)
        {
            // In sliced mode, borders keep their pixel size and the middle stretches. For example,
            // rect width 300, borders 20 and 20, sprite width 100, x=160: 20 + 140/260*60 = 52.3,
            // floored to 52, plus spriteRect.x.
            case Image.Type.Sliced:
                Vector4 outer = _sprite.border;              
                if (relativePosition.x < outer.x)
                    x = Mathf.FloorToInt(spriteRect.x + relativePosition.x);
                else if (relativePosition.x > rect.width - outer.z)
                    x = Mathf.FloorToInt(spriteRect.x + spriteRect.width - (rect.width - relativePosition.x));
                else x = Mathf.FloorToInt(spriteRect.x + outer.x + (relativePosition.x - outer.x) / (rect.width - outer.x - outer.z) * (spriteRect.width - outer.x - outer.z));

                if (relativePosition.y < outer.y)
                    y = Mathf.FloorToInt(spriteRect.y + relativePosition.y);
                else if (relativePosition.y > rect.height - outer.w)
                    y = Mathf.FloorToInt(spriteRect.y + spriteRect.height - (rect.height - relativePosition.y));
                else y = Mathf.FloorToInt(spriteRect.y + outer.y + (relativePosition.y - outer.y) / (rect.height - outer.y - outer.w) * (spriteRect.height - outer.y - outer.w));
                break;
            case Image.Type.Simple:
            default:
                // Simple, tiled, filled and other types all use a plain proportional mapping
                // across the whole rect.
                x = Mathf.FloorToInt(spriteRect.x + spriteRect.width * relativePosition.x / rect.width);
                y = Mathf.FloorToInt(spriteRect.y + spriteRect.height * relativePosition.y / rect.height);
                break;
        }

        try
        {
            // GetPixel throws if the texture isn't readable. The catch then removes this
            // component, so later raycasts fall back to the default rectangle test.
            Color color = _sprite.texture.GetPixel(x, y);
            return color.a > 0;
        }
        catch (UnityException e)
        {
            Debug.LogError("Mask texture not readable, set your sprite to Texture Type 'Advanced' and check 'Read/Write Enabled'\n" + e);
            Destroy(this);
            return false;
        }
    }
}
