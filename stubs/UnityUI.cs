// Stand-in for Unity's UI, events, event system and the Unity Ads service (not rebuilt): the members the game uses.
using System;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public abstract class UnityEventBase { }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        Action listeners;
        public void AddListener(Action call) => listeners += call;
        public void RemoveListener(Action call) => listeners -= call;
        public void Invoke() => listeners?.Invoke();
    }

    [Serializable]
    public class UnityEvent<T> : UnityEventBase
    {
        Action<T> listeners;
        public void AddListener(Action<T> call) => listeners += call;
        public void RemoveListener(Action<T> call) => listeners -= call;
        public void Invoke(T value) => listeners?.Invoke(value);
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }

    public class PointerEventData
    {
        public int pointerId;
        public Vector2 position;
    }

    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class Image : Graphic
    {
        public enum Type { Simple, Sliced }
        public Sprite sprite;
        public Type type;
        public float fillAmount = 1;
    }

    public class RawImage : Graphic { public Texture texture; }

    public class Text : Graphic
    {
        public string text = "";
        public Font font;
        public int fontSize;
        public TextAnchor alignment;
    }

    public struct SpriteState { public Sprite pressedSprite; }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
        public SpriteState spriteState;
        /// <summary>
        /// Unity returns the selectable's targetGraphic as an Image; this stub takes the Image
        /// component on the same object instead.
        /// </summary>
        public Image image => GetComponent<Image>();
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        float current;
        /// <summary>
        /// Unlike Unity's Slider, which clamps the value to minValue..maxValue (0 to 1 by default),
        /// this stub stores and sends any value unchanged.
        /// </summary>
        public float value { get => current; set { if (current == value) return; current = value; onValueChanged.Invoke(value); } }
    }

    // Its position is read from the content each frame; onValueChanged when it moves.
    public class ScrollRect : UIBehaviour
    {
        public class ScrollRectEvent : UnityEvent<Vector2> { }
        public RectTransform content;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();
        float? last;

        public float horizontalNormalizedPosition
        {
            get
            {
                var scrollable = content.rect.width - ((RectTransform)transform).rect.width;
                return scrollable <= 0 ? 0 : -content.anchoredPosition.x / scrollable;
            }
        }

        void Update()
        {
            var p = horizontalNormalizedPosition;
            if (p == last) return;
            last = p;
            onValueChanged.Invoke(new Vector2(p, 0));
        }
    }

    public class HorizontalOrVerticalLayoutGroup : UIBehaviour { public float spacing; }
    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }
    public class ShowOptions { public Action<ShowResult> resultCallback; }

    // No ad network here: the ad is announced and reported as watched to the end.
    public static class Advertisement
    {
        public static void Show(string placementId, ShowOptions options)
        {
            Console.WriteLine("Ad: " + placementId);
            options.resultCallback?.Invoke(ShowResult.Finished);
        }
    }
}
