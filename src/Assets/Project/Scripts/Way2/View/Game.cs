/*
 * Runs the app's screen flow, coin balance and item unlocking from one scene-level component.
 * Awake loads the saved DataSave (creating or migrating it first), copies its coins into the
 * reactive COIN, and wires the item buttons so each press goes to btnChoose. btnChoose either
 * opens an unlocked item or shows a popup whose result unlocks the item, spends coins or grants ad
 * coins. Each change writes coins back into dataSave and persists it through SaveProgress.
 * changeScreen moves between the CanvasGroups in screenCanvasGroup, which Update also reads to
 * route the Escape key.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using UniRx.Triggers;
using UnityEngine.EventSystems;
using System.Linq;


public class Game : MonoBehaviour {
  
	/// <summary>
	/// Set in Awake; if several instances exist, the last to wake is the one kept here.
	/// </summary>
	public static Game instance;
	[Header("Контроллеры")]
	public RxPopup rxPopup;
	public VSharedPreferences preferences;
	public GameMode gameMode;
	public DataBase db;
  public VWebCamera webCamera;
  public VWebCamera webCamera2;
  public DataSave dataSave;
//----------------------------------------
	[Header("Параметры и Настройки")]
	public IntReactiveProperty COIN;
//----------------------------------------
	[Header("Экраны")]
	public List<CanvasGroup> screenCanvasGroup;
	public RectTransform mainCanvasRect;
	[Header("Share")]
	public CanvasGroup shareCanvasGroup;
	public RectTransform shareRect;
//-----------------------------------------
	[Header("Выбор итема")]
  public List<Button> btnChooseList;
	/// <summary>
	/// Index of the most recently pressed item button, set by btnChoose before any lock check.
	/// </summary>
	public int choose;

	/// <summary>
	/// Holds the popup result subscriptions; it is cleared before each new popup so an earlier
	/// popup's handler cannot also react to the next result.
	/// </summary>
	public CompositeDisposable adsDisposible;
  private CompositeDisposable disWrite;
//------------------------------------------------------------------------------
//------------------------------------------------------------------------------
	void Awake()
	{
		instance = this;
    // Progress must be loaded before showChoose and the button subscriptions, since both read
    // dataSave.itemLockList.
    dataSave = LoadProgress();
    // COIN is the live balance; dataSave.coin is only a copy refreshed right before saves.
    COIN.Value = dataSave.coin;
    preferences.init ();
		showChoose ();
		rxSubscribe ();
    Screen.sleepTimeout = SleepTimeout.NeverSleep;

  }
//------------------------------------------------------------------------------
	void rxSubscribe()
	{
		//----------------------------------------

		adsDisposible = new CompositeDisposable ();
			
		//----------------------------------------

		//-----------------------------------------------
		//------------btn--------------------------------
		//-----------------------------------------------

		for (int index = 0; index < btnChooseList.Count; index++)
		{
			// Copies the loop variable so each click closure captures its own index rather than
			// the final loop value.
			var i = index;
			btnChooseList [i].OnClickAsObservable().Subscribe(_=>{
				btnChoose(i);
			}).AddTo(this);
		}	
    // Each time the main screen becomes active, the popup is hidden, the coin balance is saved and
    // the UI animator is reset.
    screenCanvasGroup[0].gameObject.OnEnableAsObservable().Subscribe(_ => { // Screen main
      rxPopup.gameObject.SetActive(false);
      dataSave.coin = COIN.Value;
      SaveProgress(dataSave);
      AnimatorUI.SetDefault();
    }).AddTo(this);

    // Keeps the sound mute flag the inverse of the sound preference, including its current value
    // at subscription.
    Preferences.soundEnabled.Subscribe(b => {
      VSound.mute = !b;
    }).AddTo(this);
		//---------------------------------------------------------------------------------

    disWrite = new CompositeDisposable();
  }
//------------------------------------------------------------------------------
//------------------------------------------------------------------------------
public void btnChoose(int num)
{
  VSound.Tap();
  choose = num;
  // A false entry means the item is unlocked, so it opens directly by fading from screen 1 to
  // screen 2.
  if (dataSave.itemLockList[num] == false){
    changeScreen(screenCanvasGroup[2], screenCanvasGroup[1], 1);
  } else{
    adsDisposible.Clear();
    // A cost of -1 marks an item unlocked through the ad popup (mode 3); Take(1) handles just the
    // first result, which unlocks the item and refreshes the buttons.
    if (db.itemCostList[num] == -1) 
    {
      rxPopup.init(3, 0);
      rxPopup.getResult.Take(1).Select(r=>r==ShowResult.Finished).Subscribe(_=> {
            rxPopup.gameObject.SetActive(false);
            dataSave.itemLockList[num] = false;
            SaveProgress(dataSave);
            showChoose ();
        }).AddTo(adsDisposible);
    } else if (COIN.Value >= db.itemCostList[num]) {
    // Enough coins: popup mode 2 shows the price and each true OK press unlocks and pays, e.g. 50
    // coins and cost 30 leave 20.
    rxPopup.init(2, db.itemCostList[num]);
    rxPopup.isPressedOkBtn.Where(b=>b==true).Subscribe(_=>{
      dataSave.itemLockList[num] = false;
      //------
      COIN.Value -= db.itemCostList[num];
      dataSave.coin = COIN.Value;
      //------
      SaveProgress(dataSave);
      showChoose ();
      rxPopup.gameObject.SetActive(false);
    }).AddTo(adsDisposible);  
  }else {
      // Too few coins: popup mode 1 shows the price and its first result adds db.coinForAds
      // without unlocking anything.
      rxPopup.init(1, db.itemCostList[num]);
      rxPopup.getResult.Take(1).Select(r=>r==ShowResult.Finished).Subscribe(_=> {
      COIN.Value += db.coinForAds;
      //------
      dataSave.coin = COIN.Value;
      //------
      SaveProgress(dataSave);
      rxPopup.gameObject.SetActive(false);
      }).AddTo(adsDisposible);
   }
 }
}
//------------------------------------------------------------------------------
public void btnBack()
{
  VSound.Tap();
  // Going back from screen 2 also calls TattooHide(false) on the game mode before fading to the
  // main screen.
  gameMode.TattooHide(false);
  changeScreen(screenCanvasGroup[0], screenCanvasGroup[2], 1);
}
public void btnBack2()
{
  VSound.Tap();
  changeScreen(screenCanvasGroup[0], screenCanvasGroup[1], 1);
}
//------------------------------------------------------------------------------

public void changeScreen(CanvasGroup show, CanvasGroup hide, int mode = 0) // 1 - fade, 2 - move
{
  AdmobController.Instance.SceneLoading();
  // Both screens stay non-interactable until the transition ends; Update checks interactable, so
  // Escape is ignored mid-transition.
  hide.interactable = false;
  show.interactable = false;
  // Reset to full alpha so a screen faded out earlier is visible again in modes 0 and 2.
  show.alpha = 1;
        switch (mode)
        {
           case 0: // Instant show/hide
                hide.gameObject.SetActive(false);
                show.gameObject.SetActive(true);
        hide.interactable = true;
        show.interactable = true;
        break;
           case 1: // Fade
                // Fade mode starts the incoming screen transparent, cross-fades both over 0.5 s,
                // then deactivates the outgoing screen after a matching 0.5 s timer.
                show.alpha = 0;
                show.gameObject.SetActive(true);
                show.DOFade(1, .5f);
                hide.DOFade(0, .5f);
                Observable.Timer (TimeSpan.FromSeconds(.5)).Subscribe(_=>{  // Через время скрыть / выключить
                   hide.gameObject.SetActive(false);
           hide.interactable = true;
           show.interactable = true;
        });
        break;
           case 2: // Move
        // Direction comes from list order: with width 1080, showing index 2 over index 1 puts show
        // at x=1080 and slides hide to x=-1080.
        var toLeft = screenCanvasGroup.FindIndex(x => x == show) > screenCanvasGroup.FindIndex(x => x == hide);
                show.transform.localPosition = new Vector3(mainCanvasRect.rect.width * (toLeft ? 1 : (-1)), 0);
                show.gameObject.SetActive(true);
                show.transform.DOLocalMoveX(0, .5f);
                hide.transform.DOLocalMoveX(-mainCanvasRect.rect.width * (toLeft ? 1 : (-1)), .5f);
                Observable.Timer (TimeSpan.FromSeconds(.5)).Subscribe(_=>{  // Через время скрыть / выключить
                   hide.gameObject.SetActive(false);
                   // The hidden screen is recentred so it appears in place if later shown
                   // instantly or by fading.
                   hide.transform.localPosition = Vector3.zero;
           hide.interactable = true;
           show.interactable = true;
        });
        break;
        }
}
//------------------------------------------------------------------------------
public void showChoose()
{
  for (int i = 0; i < btnChooseList.Count; i++)
  {
      // Locked items with a positive cost show their price and hide the lock; locked items with
      // cost 0 or less (such as -1) hide icon and cost, keeping the lock.
      if (dataSave.itemLockList[i]){
        if (db.itemCostList[i]>0){
            if (VLab.findChildObj(btnChooseList[i].transform, "cost")) VLab.findChildObj(btnChooseList[i].transform, "cost").GetComponent<Text>().text = db.itemCostList[i].ToString();
            if (VLab.findChildObj(btnChooseList[i].transform, "lock")) VLab.findChildObj(btnChooseList[i].transform, "lock").SetActive(false);
        } else {
            if (VLab.findChildObj(btnChooseList[i].transform, "icon")) VLab.findChildObj(btnChooseList[i].transform, "icon").SetActive(false);
            if (VLab.findChildObj(btnChooseList[i].transform, "cost")) VLab.findChildObj(btnChooseList[i].transform, "cost").SetActive(false);
        } 
    } else {
      // Unlocked items hide icon, cost and lock; each child is looked up by name and skipped when
      // absent.
      if (VLab.findChildObj(btnChooseList[i].transform, "icon")) VLab.findChildObj(btnChooseList[i].transform, "icon").SetActive(false);
      if (VLab.findChildObj(btnChooseList[i].transform, "cost")) VLab.findChildObj(btnChooseList[i].transform, "cost").SetActive(false);
      if (VLab.findChildObj(btnChooseList[i].transform, "lock")) VLab.findChildObj(btnChooseList[i].transform, "lock").SetActive(false);
    }
  }
}
//------------------------------------------------------------------------------
public void btnPlay()
{
  VSound.Tap();
  AnimatorUI.SetState("backgroundDown", 1);
  AnimatorUI.SetState("logo", 1);
  AnimatorUI.SetState("btnPlay", 1);
  AnimatorUI.SetState("btnMore", 1);
  // The screen change waits 30% of AnimatorUI.TIME_DEFAULT so the outgoing animations have started
  // first.
  Observable.Timer(TimeSpan.FromSeconds(AnimatorUI.TIME_DEFAULT*0.30F)).Subscribe (_ => {
    var show = screenCanvasGroup[1];
    var hide = screenCanvasGroup[0];
    changeScreen(show, hide, 1);
    AnimatorUI.SetState("backgroundDownPhoto", 1);
    AnimatorUI.SetState("btnBackPhoto", 1);
  });
}
public void btnMoreGames()
{
  // Uses the account entry whose code matches db.accountID; its value[1] becomes the store search
  // term.
  Application.OpenURL ("market://search?q=pub:" + db.accounts.FirstOrDefault(x => x.code == db.accountID).value[1]);
}
public void btnPolicy()
{
  Application.OpenURL (db.accounts.FirstOrDefault(x => x.code == db.accountID).value[4]);
}
public void btnSound()
{
  VSound.Tap();
  Preferences.soundEnabled.Value = !Preferences.soundEnabled.Value;
}
public void btnVibro()
{
  VSound.Tap();
  Preferences.vibrationEnabled.Value = !Preferences.vibrationEnabled.Value;
}
//------------------------------------------------------------------------------
public void btnShare()
{
  VSound.Tap();
  var shareLink = db.accounts.FirstOrDefault(x => x.code == db.accountID).value [2] + " " + "https://link.example/app";
  var shareSubject = LanguageController.GetString ("iplay") + " " + LanguageController.GetString ("inapp") + " " + LanguageController.GetString ("app_name") + " " + shareLink;
  // The share overlay is made transparent before capturing shareRect, then restored two frames
  // later.
  shareCanvasGroup.alpha = 0;
  // Time.time in milliseconds with the decimal point removed, giving a per-share image name.
  var name = "img_" + (Time.time*1000).ToString().Replace(".",String.Empty);
  GetComponent<Share> ().OnShareTextWithImage (shareSubject, name, shareRect);
  Debug.Log ("btn_share_click\nText: " + shareSubject);
  Observable.TimerFrame (2).Subscribe (_ => shareCanvasGroup.alpha = 1);
}
//------------------------------------------------------------------------------
public void sndButton(string name)
{
	VSound.Play(name);
}
public void btnSaveImage()
{
  VSound.Tap();
  if (!RequestPermissionWrite()){
    return;
  }
  SaveImage();
}
void SaveImage()
{
  shareCanvasGroup.alpha = 0;
  var mainDir = "/" + LanguageController.GetString("app_name") + "/";
  // Uses the "u" date pattern with the trailing Z dropped and colons turned into underscores for a
  // filesystem-friendly name.
  var name = "img_" + DateTime.Now.ToString("u").Replace("Z", String.Empty).Replace(":", "_") + ".png";
  GetComponent<Share> ().OnSaveImage (mainDir, name, shareRect);
  Debug.Log ("btn_save_click");
  Observable.TimerFrame (2).Subscribe (_ => shareCanvasGroup.alpha = 1);
}
public bool RequestPermissionWrite()
{
  if (UniAndroidPermission.IsPermitted(AndroidPermission.WRITE_EXTERNAL_STORAGE)) {
    return true;
  }
  // When permission is not yet granted this returns false, so btnSaveImage stops and the save is
  // left to the grant callback.
  bool rtn = false;
  UniAndroidPermission.RequestPremission(AndroidPermission.WRITE_EXTERNAL_STORAGE, () =>  {
    SaveImage();
  }, () => {
    rtn = false;
  });
  return rtn;
}
//------------------------------------------------------------------------------
//------------------------------------------------------------------------------
  public void btnShowAds()
{
  VSound.Tap();
  adsDisposible.Clear();
  // Popup mode 0 is the plain ad offer; its first result adds db.coinForAds and saves.
  rxPopup.init(0, 0);
  rxPopup.getResult.Take(1).Select(r=>r==ShowResult.Finished).Subscribe(_=> {
      COIN.Value += db.coinForAds;
      //------
      dataSave.coin = COIN.Value;
      //------
      SaveProgress(dataSave);
      rxPopup.gameObject.SetActive(false);
  }).AddTo(adsDisposible);  
}
//------------------------------------------------------------------------------
//------------------------------------------------------------------------------
public DataSave LoadProgress()
{
  // With no "data" key this is a first run: lock flags come from cost != 0, so costs [0, 30, -1]
  // give [false, true, true].
  if (!PlayerPrefs.HasKey("data")){
    var saveData = new DataSave();
    //------
    saveData.coin = 0;
    saveData.itemLockList = new List<bool>();
    db.itemCostList.ForEach(cost => saveData.itemLockList.Add(cost != 0));
    for (int i = 0; i < db.TattooCategories.Count; i++)
    {
      for (int k = 0; k < db.TattooCategories[i].tattooIsLockList.Count; k++)
      {
        if (db.TattooCategories[i].tattooIsLockList[k]!=0){
          // Tattoos with a nonzero lock value get key item_i_k set to -1.
          PlayerPrefs.SetInt("item_" + i + "_" + k, -1);
        }
      }
    }
    //------
    PlayerPrefs.SetInt("version", 1);
    PlayerPrefsSerializer.Save("data", saveData);
    return saveData;

  } else {
    // Saves without a version key are treated as version 0 and migrated before loading.
    if (PlayerPrefs.GetInt("version", 0) == 0){
      Version0to1();
    }
    return (DataSave)PlayerPrefsSerializer.Load("data");
  }
}
void Version0to1()
{
  // Applies the first-run tattoo lock keys, then reopens tattoos whose matching item was already
  // unlocked.
  for (int i = 0; i < db.TattooCategories.Count; i++)
  {
    for (int k = 0; k < db.TattooCategories[i].tattooIsLockList.Count; k++)
    {
      if (db.TattooCategories[i].tattooIsLockList[k]!=0){ 
        PlayerPrefs.SetInt("item_" + i + "_" + k, -1);
      }
    }
  }
  var data = (DataSave) PlayerPrefsSerializer.Load("data");
  var itemLockList = data.itemLockList;
  // Item index maps to category*6 + k for k in 1, 3, 5, e.g. item 7 gives item_1_1 and item 35
  // gives item_5_5; the list needs at least 36 entries.
  if (itemLockList[1] == false){
    PlayerPrefs.SetInt("item_" + 0 + "_" + 1, 0);
  }
  if (itemLockList[3] == false){
    PlayerPrefs.SetInt("item_" + 0 + "_" + 3, 0);
  }
  if (itemLockList[5] == false){
    PlayerPrefs.SetInt("item_" + 0 + "_" + 5, 0);
  }
  if (itemLockList[7] == false){
    PlayerPrefs.SetInt("item_" + 1 + "_" + 1, 0);
  }
  if (itemLockList[9] == false){
    PlayerPrefs.SetInt("item_" + 1 + "_" + 3, 0);
  }
  if (itemLockList[11] == false){
    PlayerPrefs.SetInt("item_" + 1 + "_" + 5, 0);
  }
  if (itemLockList[13] == false){
    PlayerPrefs.SetInt("item_" + 2 + "_" + 1, 0);
  }
  if (itemLockList[15] == false){
    PlayerPrefs.SetInt("item_" + 2 + "_" + 3, 0);
  }
  if (itemLockList[17] == false){
    PlayerPrefs.SetInt("item_" + 2 + "_" + 5, 0);
  }
  if (itemLockList[19] == false){
    PlayerPrefs.SetInt("item_" + 3 + "_" + 1, 0);
  }
  if (itemLockList[21] == false){
    PlayerPrefs.SetInt("item_" + 3 + "_" + 3, 0);
  }
  if (itemLockList[23] == false){
    PlayerPrefs.SetInt("item_" + 3 + "_" + 5, 0);
  }
  if (itemLockList[25] == false){
    PlayerPrefs.SetInt("item_" + 4 + "_" + 1, 0);
  }
  if (itemLockList[27] == false){
    PlayerPrefs.SetInt("item_" + 4 + "_" + 3, 0);
  }
  if (itemLockList[29] == false){
    PlayerPrefs.SetInt("item_" + 4 + "_" + 5, 0);
  }
  if (itemLockList[31] == false){
    PlayerPrefs.SetInt("item_" + 5 + "_" + 1, 0);
  }
  if (itemLockList[33] == false){
    PlayerPrefs.SetInt("item_" + 5 + "_" + 3, 0);
  }
  if (itemLockList[35] == false){
    PlayerPrefs.SetInt("item_" + 5 + "_" + 5, 0);
  }
  // Marks the migration done so later launches skip it.
  PlayerPrefs.SetInt("version", 1);
}

public void SaveProgress(DataSave ds)
{
  PlayerPrefsSerializer.Save("data", ds);
}
//------------------------------------------------------------------------------
//------------------------------------------------------------------------------
void Update() 
{
  if (Input.GetKeyDown(KeyCode.Escape))
  {
    // The three checks are independent: the main screen quits, while screens 1 and 2 go back only
    // when interactable.
    if (screenCanvasGroup[0].gameObject.activeSelf){ // Выйти
      Application.Quit();
    }
    if (!screenCanvasGroup[0].gameObject.activeSelf && screenCanvasGroup[1].gameObject.activeSelf && screenCanvasGroup[1].interactable){
      btnBack2();
    }
    if (!screenCanvasGroup[0].gameObject.activeSelf && screenCanvasGroup[2].gameObject.activeSelf && screenCanvasGroup[2].interactable){
      btnBack();
    }
  }
}
//------------------------------------------------------------------------------
//------------------------------------------------------------------------------
[ContextMenu("Delete Prefs")]
void deletePrefs()
{
  // Clears every PlayerPrefs key, so the next LoadProgress takes the first-run branch.
  PlayerPrefs.DeleteAll();
}
//------------------------------------------------------------------------------
}
