/*
 * Keeps a static registry of every awake instance. SetState tweens each instance with the given
 * key to its stored anchored position number num over half a second, and SetDefault snaps every
 * instance back to its state 0 at once.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class AnimatorUI : MonoBehaviour
{
    public const float TIME_DEFAULT = 0.5f;
    static List<AnimatorUI> list = new List<AnimatorUI>();

    [Header("Ключ и состояния (0 - по умолчанию)")]
    public string key;
    public List<Vector2> states;

    void Awake()
    {
        list.Add(this);
    }

    void OnDestroy()
    {
        list.Remove(this);
    }

    public static void SetState(string key, int num)
    {
        list.FindAll(x => x.key == key).ForEach(x => ((RectTransform)x.transform).DOAnchorPos(x.states[num], TIME_DEFAULT));
    }

    public static void SetDefault()
    {
        list.ForEach(x => ((RectTransform)x.transform).anchoredPosition = x.states[0]);
    }
}
