/*
 * Holds inspector-set game data: an account id, item costs, coins granted per ad, tattoo
 * categories, and a fixed table of six account entries.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DataBase : MonoBehaviour
{
    public string accountID;
    public List<int> itemCostList;
    /// <summary>
    /// 50 is only the default; a value set in the inspector replaces it.
    /// </summary>
    public int coinForAds = 50;

    /// <summary>
    /// Serializable so that category lists can be edited in the inspector.
    /// </summary>
    [System.Serializable]
    public struct Category //trash category
    {
        public string nameCategory;
        public List<int> tattooIsLockList;
        public List<Sprite> tattooBtnSpriteList;
        public List<Sprite> tattooList;
    }

    public List<Category> TattooCategories;

    public class Accounts
    {
        public string code;
        public string[] value;

        public Accounts(string code, string[] value)
        {
            this.code = code;
            this.value = value;
        }
    }

    /// <summary>
    /// The declared size must equal the initializer count. Each entry has a short code and five
    /// strings in the same order: a wildcard package pattern, a display name, a hashtag, a colour
    /// word, and a privacy-page address.
    /// </summary>
    public Accounts[] accounts = new Accounts[6]
    {
         new Accounts ("BB", new string[]
        {
            "com.jalsazo.*" ,"JalsaZo",  "#jalsazo", "white","https://docs.example/privacy/bb"
        }),
        new Accounts ("BBA", new string[]
        {
            "com.norrirel.*","NorriRel+Apps","#norrirelapps", "white","https://docs.example/privacy/bba"
        }),
        new Accounts ("YMA", new string[]
            {
                "com.zaldadex.*","Zaldadex+Apps","#yamiapps", "white","https://docs.example/privacy/yma"
            }),
        new Accounts ("BA", new string[]
            {
                "com.seltemex.*","SelteMex","#seltemex","black",
                "https://docs.example/privacy/ba"
            }),
            new Accounts ("BRB", new string[]
            {
                "com.belrodor.*","BelroDor","#belrodor","black",
                "https://docs.example/privacy/brb"
            }),
        new Accounts ("BNT", new string[]
            {
                "com.meltania.*","MeltaniaGames","#meltaniagames","black",
                "https://docs.example/privacy/bnt"
            })
    };

}
