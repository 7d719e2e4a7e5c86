/*
 * Serializable save record holding a coin count and per-item lock flags.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class DataSave
{
    public int coin;
    public List<bool> itemLockList;
}
