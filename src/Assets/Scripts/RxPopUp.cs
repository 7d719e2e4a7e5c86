/*
 * A reusable confirmation popup that shows a localized message and then either confirms a purchase
 * or plays a rewarded video ad. `init` must run first: it activates the popup, resets the OK flag,
 * stores the popup type and picks the message text. The OK handler then branches on that stored
 * type. Type 2 sets `isPressedOkBtn` to true for subscribers to react to. Every other type shows
 * an ad and pushes the ad result through `getResult`. Close only hides the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UnityEngine.Advertisements;

public class RxPopup : MonoBehaviour
{
    public Text messageText;
    public BoolReactiveProperty isPressedOkBtn;
    [HideInInspector] public int typePopup;
    public ISubject<ShowResult> getResult = new Subject<ShowResult>();

    public CompositeDisposable disPopup;

    /// <summary>
    /// `num` selects the message: 0 offers coins for an ad, 1 reports a shortfall and offers an ad,
    /// 2 asks to buy for `cost`, 3 offers an unlock for an ad. Any other value leaves the previous
    /// text in place. Russian text is used only when the system language is Russian.
    /// </summary>
    public void init(int num = 0, int cost = 0)
    {
        // The first call creates the container and later calls clear it, so anything added to it
        // is disposed of each time the popup is reopened.
        if (disPopup == null)
        {
            disPopup = new CompositeDisposable();
        }
        else
        {
            disPopup.Clear();
        }

        gameObject.SetActive(true);
        // A reactive property notifies only when its value changes, so resetting to false lets the
        // next true reach subscribers again.
        isPressedOkBtn.Value = false;
        typePopup = num;

        var coins = Game.instance.db.coinForAds;
        var needCoin = 0;

        if (Application.systemLanguage == SystemLanguage.Russian)
        {
            if (num == 0)
            {
                messageText.text = "Посмотреть рекламу и получить <b>" + coins + "</b> монет?";
            }
            if (num == 1)
            {
                // `needCoin` stays 0, so the shortfall shown equals `cost`; with cost 150 the text
                // reads 150 coins.
                messageText.text = "Не хватает <b>" + (cost - needCoin) + "</b> монет.\nПосмотреть рекламу и получить <b>" + coins + "</b> монет?";
            }
            if (num == 2)
            {
                messageText.text = "Купить выбранный элемент за <b>" + cost + "</b> монет?";
            }
            if (num == 3)
            {
                messageText.text = "Открыть новый элемент за просмотр рекламы?";
            }
        }
        else
        {
            if (num == 0)
            {
                messageText.text = "View ads and get <b>" + coins + "</b> coins?";
            }
            if (num == 1)
            {
                messageText.text = "Not enough <b>" + (cost - needCoin) + "</b> coins.\nView ads and get <b>" + coins + "</b> coins?";
            }
            if (num == 2)
            {
                messageText.text = "Buy the selected item for <b>" + cost + "</b> coins?";
            }
            if (num == 3)
            {
                messageText.text = "Open new element for viewing ads?";
            }
        }
    }

    public void OnClosePopupButton()
    {
        VSound.Tap();
        gameObject.SetActive(false);
    }

    public void OnOkPopupButton()
    {
        VSound.Tap();
        // Only the purchase popup stops here; types 0, 1 and 3 fall through to the ad.
        if (typePopup == 2)
        {
            isPressedOkBtn.Value = true;
            return;
        }
        var options = new ShowOptions();
        // Whatever `ShowResult` Unity Ads reports (finished, skipped or failed) is forwarded
        // unchanged to `getResult` subscribers, which decide whether to reward.
        options.resultCallback = result => getResult.OnNext(result);
        Advertisement.Show("rewardedVideo", options);
    }

    /// <summary>
    /// Builds a temporary screen-space overlay with a 90% opaque black full-screen image and
    /// centered green "ADS SHOW" text. Destroying the canvas root after one second also removes
    /// both children.
    /// </summary>
    void show_add_test()
    {
        GameObject cAds = new GameObject();
        cAds.AddComponent<Canvas>();
        cAds.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;

        GameObject bgAds = new GameObject();
        bgAds.transform.SetParent(cAds.transform);
        bgAds.AddComponent<Image>();
        bgAds.GetComponent<RectTransform>().anchorMin = Vector2.zero;
        bgAds.GetComponent<RectTransform>().anchorMax = Vector2.one;
        bgAds.transform.localPosition = Vector3.zero;
        bgAds.GetComponent<Image>().color = new Color(0, 0, 0, 0.9f);

        GameObject textAds = new GameObject();
        textAds.transform.SetParent(cAds.transform);
        textAds.AddComponent<Text>();
        textAds.transform.localScale = Vector3.one;
        textAds.transform.localPosition = Vector3.zero;
        textAds.GetComponent<RectTransform>().anchorMin = Vector2.zero;
        textAds.GetComponent<RectTransform>().anchorMax = Vector2.one;
        textAds.GetComponent<Text>().font = Resources.GetBuiltinResource<Font>("Arial.ttf");
        textAds.GetComponent<Text>().text = "ADS SHOW";
        textAds.GetComponent<Text>().fontSize = 50;
        textAds.GetComponent<Text>().color = Color.green;
        textAds.GetComponent<Text>().alignment = TextAnchor.MiddleCenter;

        Destroy(cAds, 1);
    }
}
