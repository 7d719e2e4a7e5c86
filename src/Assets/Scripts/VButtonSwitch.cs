/*
 * A toggle button bound to one of four `Preferences` boolean properties, chosen by `type`. A click
 * flips the value. Every value change updates the look: sprite 1 when on and sprite 0 when off if
 * at least two sprites exist, otherwise a white or gray tint. Subscriptions are made on enable and
 * cleared on disable.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System;

public class VButtonSwitch : MonoBehaviour
{
    public ButtonType type;
    public enum ButtonType { sound, camera, vibro, light };

    public List<Sprite> spriteList;

    Button btn;
    CompositeDisposable dis;

    void OnEnable()
    {
        // A fresh container is made on each enable, and `OnDisable` clears it, so re-enabling does
        // not double the subscriptions.
        dis = new CompositeDisposable();
        
        btn = GetComponent<Button>();

        if (type == ButtonType.sound)
        {
            rxBtn(Preferences.soundEnabled);
        }
        else if (type == ButtonType.camera)
        {
            rxBtn(Preferences.cameraEnabled);
        }
        else if (type == ButtonType.vibro)
        {
            rxBtn(Preferences.vibrationEnabled);
        }
        else if (type == ButtonType.light)
        {
            rxBtn(Preferences.lightEnabled);
        }
    }

    void rxBtn(BoolReactiveProperty typeEnable)
    {
        btn.OnClickAsObservable().Subscribe(_=>
        {
            VSound.Tap();
            typeEnable.Value = !typeEnable.Value;
        }).AddTo(dis);

        // A ReactiveProperty emits its current value on subscribe, so the button shows the stored
        // state at once.
        typeEnable.Subscribe(b=>
        {
            if (spriteList.Count > 1)
            {
                btn.image.sprite = spriteList[b ? 1 : 0];
            }
            else
            {
                // Off tints the image mid-gray (0.5), and alpha stays at the default of 1.
                btn.image.color = new Color((b ? 1 : 0.5f), (b ? 1 : 0.5f), (b ? 1 : 0.5f));
            }
        }).AddTo(dis);
    }

    void OnDisable()
    {
        dis.Clear();
    }
}
