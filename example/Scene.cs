// The start: a console program doing the engine's part. It builds the game's scene from its real classes with blank
// placeholder art, wires each button as the inspector would, activates it, then runs typed commands over the frames:
// click NAME | down NAME ID X Y | move NAME ID X Y | up NAME ID | key Escape | wait SECONDS | show
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Commands reach objects by name through Find, so they only touch what is active at that moment,
/// and every command except wait is followed by one second (60 frames) of engine time.
/// </summary>
public class Scene
{
    public Game game;
    /// <summary>
    /// Find searches these roots in this order and show prints them. The Prefabs root is left out
    /// and never activated, so the tattoo item template stays asleep and out of reach.
    /// </summary>
    readonly GameObject[] roots;
    /// <summary>
    /// The last known position of each pointer id, kept after up. An up without coordinates reuses
    /// it, and a finger's first move begins its drag from it.
    /// </summary>
    readonly Dictionary<int, Vector2> fingers = new Dictionary<int, Vector2>();
    /// <summary>
    /// Ids whose drag has begun, so OnBeginDrag fires only on a finger's first move and OnEndDrag
    /// only on an up that followed a move.
    /// </summary>
    readonly HashSet<int> dragging = new HashSet<int>();
    /// <summary>
    /// Two shared blank textures lie behind every sprite: the 400×500 one matches the tattoo
    /// images, and the 100×100 one serves all icons and buttons.
    /// </summary>
    readonly Texture2D tattooArt = White(400, 500), iconArt = White(100, 100);

    public static void Main(string[] args)
    {
        if (args.Length > 0) Application.persistentDataPath = args[0];
        var scene = new Scene();
        // Quit is checked before each read, so input after a command that quits is left unread.
        // End of input also ends the loop.
        for (string line; !Application.quitRequested && (line = Console.ReadLine()) != null;) scene.Do(line);
        if (Application.quitRequested) Console.WriteLine("Quit");
    }

    public Scene()
    {
        // The camera is not made through Root, so it is active from the start.
        var camera = new GameObject("Main Camera").AddComponent<Camera>();
        var canvas = Root("Canvas");
        var canvasRect = (RectTransform)canvas.transform;
        // The canvas is centred on the screen and as large as it, so a screen-sized child at (0,
        // 0) covers the whole screen.
        canvasRect.position = new Vector3(Screen.width / 2f, Screen.height / 2f);
        canvasRect.sizeDelta = new Vector2(Screen.width, Screen.height);
        canvas.AddComponent<Canvas>();
        var gameObj = Root("Game");
        game = gameObj.AddComponent<Game>();
        var db = gameObj.AddComponent<DataBase>();
        gameObj.AddComponent<Share>();
        gameObj.AddComponent<AndroidExtras>();
        game.preferences = gameObj.AddComponent<VSharedPreferences>();
        game.db = db;
        game.mainCanvasRect = canvasRect;
        db.accountID = "BB";
        // Three prices, one for each Item button made on the photo screen below.
        db.itemCostList = new List<int> { 0, 100, -1 };
        db.coinForAds = 50;
        // Two categories of four tattoos each. The sprite names carry category and index, so
        // tattoo_1_2 is the third tattoo of the second category, and show reveals which one an
        // image holds.
        db.TattooCategories = Enumerable.Range(0, 2).Select(c => new DataBase.Category
        {
            nameCategory = "Category" + c,
            tattooIsLockList = new List<int> { 0, 1, 0, 0 },
            tattooBtnSpriteList = Enumerable.Range(0, 4).Select(k => Art("icon_" + c + "_" + k, iconArt)).ToList(),
            tattooList = Enumerable.Range(0, 4).Select(k => Art("tattoo_" + c + "_" + k, tattooArt)).ToList(),
        }).ToList();

        // MainScreen
        var main = Make("MainScreen", canvas.transform, 0, 0, Screen.width, Screen.height);
        // Screens join this list in the order main, photo, game, and that order gives each its
        // index.
        game.screenCanvasGroup = new List<CanvasGroup> { main.AddComponent<CanvasGroup>() };
        var title = Make("Title", main.transform, 0, 700, 900, 150).AddComponent<Text>();
        title.text = "Neon Tattoo gun Simulator";
        title.gameObject.AddComponent<LocalizeText>().text_ru = "Неон Татуировки[enter]Симулятор";
        Animated(Button("Logo", main, 0, 450, () => game.sndButton("menu_max")), "logo", 0, 1300);
        // A method group such as game.btnPlay is bound to the game object when the delegate is
        // made, so game must be assigned before any such button.
        Animated(Button("Play", main, 0, -100, game.btnPlay), "btnPlay", -1200, -100).AddComponent<CustomShapeButton>();
        Animated(Button("More", main, 0, -400, game.btnMoreGames), "btnMore", 1200, -400);
        Animated(Make("BackgroundDown", main.transform, 0, -850, 1080, 250).transform, "backgroundDown", 0, -1300).AddComponent<Image>();
        Button("Policy", main, -400, -850, game.btnPolicy);
        Button("Sound", main, -200, -850, game.btnSound);
        Button("Vibro", main, 0, -850, game.btnVibro);
        Button("Ads", main, 200, -850, game.btnShowAds);
        Make("Banner", main.transform, 0, -900, 1080, 150).AddComponent<AdsBannerDestroy>();

        // PhotoScreen
        var photoScreen = Make("PhotoScreen", canvas.transform, 0, 0, Screen.width, Screen.height);
        // This screen stays hidden until Game shows it. The VWebCamera inside starts its camera
        // from OnEnable, so no camera runs while the screen is inactive.
        photoScreen.SetActive(false);
        game.screenCanvasGroup.Add(photoScreen.AddComponent<CanvasGroup>());
        var photo = photoScreen.AddComponent<PhotoMode>();
        photo.game = game;
        var webCamera = Make("WebCamera", photoScreen.transform, 0, 100, 1080, 1400);
        webCamera.AddComponent<RawImage>();
        game.webCamera2 = webCamera.AddComponent<VWebCamera>();
        photo.frame = Make("Frame", photoScreen.transform, 0, 100, 1000, 1300).AddComponent<Image>();
        var touch = Make("PhotoTouch", photoScreen.transform, 0, 100, 1080, 1400);
        touch.AddComponent<Image>().color = new Color(1, 1, 1, 0);
        touch.AddComponent<VGestureOld>().targetRect = photo.frame.rectTransform;
        touch.AddComponent<TouchPad>().camera = camera;
        photo.loadObj = Make("Loading", photoScreen.transform, 0, 100, 200, 200);
        var load = photo.loadObj.AddComponent<LoadIndicator>();
        load.indicatorTrans = photo.loadObj.transform;
        load.circleL = new List<Image> { Make("Circle0", load.transform, 0, 0, 200, 200).AddComponent<Image>(), Make("Circle1", load.transform, 0, 0, 200, 200).AddComponent<Image>() };
        // A null action adds no listener, so these buttons do nothing when clicked unless other
        // code adds one.
        photo.cameraBtn = Button("Camera", photoScreen, 0, -650, null);
        photo.okBtn = Button("PhotoOk", photoScreen, 300, -650, null);
        photo.galleryBtn = Button("Gallery", photoScreen, -300, -650, null);
        photo.switchCamBtn = Button("SwitchCam", photoScreen, 400, 750, null);
        photo.rotationBtn = Button("Rotate", photoScreen, -400, 750, null);
        photo.blueBtn = Button("Blue", photoScreen, 400, -450, null);
        photo.trashSpriteCam = new List<Sprite> { Art("camera_shot", iconArt), Art("camera_live", iconArt) };
        photo.blueBtnSprites = new List<Sprite> { Art("blue_off", iconArt), Art("blue_on", iconArt) };
        photo.blueFilterColor = new Color(0.5f, 0.7f, 1);
        game.btnChooseList = Enumerable.Range(0, 3).Select(i =>
        {
            // The items sit at x = -300, 0 and 300. Each has children icon, cost and lock, reached
            // by paths such as Item1/cost.
            var item = Button("Item" + i, photoScreen, -300 + 300 * i, -850, null);
            Make("icon", item.transform, -30, 0, 50, 50).AddComponent<Image>().sprite = Art("coin", iconArt);
            Make("cost", item.transform, 20, 0, 80, 50).AddComponent<Text>();
            Make("lock", item.transform, 0, 0, 60, 60).AddComponent<Image>().sprite = Art("lock", iconArt);
            return item;
        }).ToList();
        // The button starts at y 1100, and state 1 of the key btnBackPhoto moves it to 860.
        Animated(Button("BackPhoto", photoScreen, -450, 1100, game.btnBack2), "btnBackPhoto", -450, 860);
        Animated(Make("BackgroundDownPhoto", photoScreen.transform, 0, -1300, 1080, 250).transform, "backgroundDownPhoto", 0, -800).AddComponent<Image>();

        // GameScreen
        var gameScreen = Make("GameScreen", canvas.transform, 0, 0, Screen.width, Screen.height);
        gameScreen.SetActive(false);
        game.screenCanvasGroup.Add(gameScreen.AddComponent<CanvasGroup>());
        var mode = game.gameMode = gameScreen.AddComponent<GameMode>();
        gameScreen.AddComponent<AndroidExtras>();
        mode.game = game;
        // Game keeps this as its share area: 1000×1200, centred 160 above the screen's middle.
        game.shareRect = (RectTransform)Make("ShareArea", gameScreen.transform, 0, 160, 1000, 1200).transform;
        // Range(1, 3) gives 1, 2 and 3, so the objects are Tattoo1 to Tattoo3. All three start
        // showing the first tattoo of category 0, and the first one also becomes tattooImage.
        mode.tattooImages = Enumerable.Range(1, 3).Select(i =>
        {
            var tattoo = Make("Tattoo" + i, gameScreen.transform, 0, 200, 400, 500);
            tattoo.AddComponent<VGesture>().isMultMode = true;
            var image = Make("Image", tattoo.transform, 0, 0, 400, 500).AddComponent<Image>();
            image.sprite = db.TattooCategories[0].tattooList[0];
            return image;
        }).ToList();
        mode.tattooImage = mode.tattooImages[0];
        mode.selectRect = (RectTransform)Make("Select", gameScreen.transform, 0, 200, 400, 500).transform;
        mode.selectImage = mode.selectRect.gameObject.AddComponent<Image>();
        mode.categoryObj = Make("Categories", gameScreen.transform, 0, 210, 1080, 200);
        Button("Category0", mode.categoryObj, -200, 0, () => mode.btnShowCategory(0));
        Button("Category1", mode.categoryObj, 200, 0, () => mode.btnShowCategory(1));
        mode.tattooMainObj = Make("Tattoos", gameScreen.transform, 0, -300, 1080, 200);
        Button("TattooBack", mode.tattooMainObj, -470, 0, () => mode.btnShowCategory(-1));
        var scroll = Make("TattooScroll", mode.tattooMainObj.transform, 0, 0, 800, 180).AddComponent<ScrollRect>();
        var content = Make("TattooContent", scroll.transform, 0, 0, 2000, 150);
        mode.tattooContentRect = scroll.content = (RectTransform)content.transform;
        var step = content.AddComponent<ScrollStepWithButton>();
        step.scrollRect = scroll;
        step.layoutGroup = content.AddComponent<HorizontalLayoutGroup>();
        step.layoutGroup.spacing = 10;
        step.rect = scroll.content;
        step.itemSize = 150;
        step.leftBtn = Button("Left", mode.tattooMainObj, -410, 0, null);
        step.rightBtn = Button("Right", mode.tattooMainObj, 470, 0, null);
        var prefabs = Root("Prefabs");
        mode.tattooItemPrefab = Button("TattooItem", prefabs, 0, 0, null).gameObject;
        Make("icon", mode.tattooItemPrefab.transform, 0, 0, 130, 130).AddComponent<Image>();
        Make("lockTattoo", mode.tattooItemPrefab.transform, 50, 50, 50, 50).AddComponent<Image>().sprite = Art("lock", iconArt);
        mode.alphaSliderObj = Make("AlphaPanel", gameScreen.transform, 0, -600, 800, 100);
        mode.sliderAlpha = Make("Alpha", mode.alphaSliderObj.transform, 0, 0, 800, 100).AddComponent<Slider>();
        mode.sliderAlpha.value = 1;
        mode.btnSettingObj = Make("Settings", gameScreen.transform, 0, -750, 800, 150);
        Button("Flip", mode.btnSettingObj, -200, 0, mode.btnFlip);
        Button("AlphaBtn", mode.btnSettingObj, 0, 0, mode.btnAlpha);
        Button("Remove", mode.btnSettingObj, 200, 0, () => mode.TattooHide(true));
        mode.okBtn = Button("GameOk", gameScreen, 430, -850, mode.btnOk);
        mode.finalObj = Make("Final", gameScreen.transform, 0, -750, 800, 150);
        game.shareCanvasGroup = mode.finalObj.AddComponent<CanvasGroup>();
        Button("Share", mode.finalObj, -150, 0, game.btnShare);
        Button("Save", mode.finalObj, 150, 0, game.btnSaveImage);
        var soundSwitch = Button("SoundSwitch", gameScreen, 430, 850, null).gameObject.AddComponent<VButtonSwitch>();
        soundSwitch.spriteList = new List<Sprite> { Art("sound_off", iconArt), Art("sound_on", iconArt) };
        Button("BackGame", gameScreen, -430, 850, game.btnBack);

        // Popup
        var popup = Make("Popup", canvas.transform, 0, 0, 800, 500);
        popup.SetActive(false);
        popup.AddComponent<Image>();
        game.rxPopup = popup.AddComponent<RxPopup>();
        game.rxPopup.messageText = Make("Message", popup.transform, 0, 80, 700, 250).AddComponent<Text>();
        // These method groups bind to the RxPopup assigned above, so that assignment must come
        // before them.
        Button("PopupOk", popup, -150, -150, game.rxPopup.OnOkPopupButton);
        Button("PopupClose", popup, 150, -150, game.rxPopup.OnClosePopupButton);

        // Find tries the canvas first, so a name also used under another root resolves to the
        // canvas object.
        roots = new[] { canvas, gameObj, camera.gameObject };
        // SetActive runs Awake and OnEnable at once for the object's tree, so activating Game
        // first wakes its components before any screen's.
        gameObj.SetActive(true);
        canvas.SetActive(true);
        // One second (60 frames) lets start-up code and half-second tweens settle before the first
        // command is read.
        Run(1);
    }

    /// <summary>
    /// The root is created inactive, so components added under it don't wake until the constructor
    /// activates it.
    /// </summary>
    static GameObject Root(string name)
    {
        var g = new GameObject(name);
        g.SetActive(false);
        return g;
    }

    /// <summary>
    /// x and y are relative to the parent, so Item1's icon at (-30, 0) sits 30 left of Item1's
    /// centre. With SetParent(…, false), the local values set next are kept as given.
    /// </summary>
    static GameObject Make(string name, Transform parent, float x, float y, float width, float height)
    {
        var g = new GameObject(name);
        var t = (RectTransform)g.transform;
        t.SetParent(parent, false);
        t.anchoredPosition = new Vector2(x, y);
        t.sizeDelta = new Vector2(width, height);
        return g;
    }

    /// <summary>
    /// Every button is 150×150 with an Image whose sprite is named after it, so show lists it as
    /// sprite=NAME. Click also needs the Button to be interactable.
    /// </summary>
    Button Button(string name, GameObject parent, float x, float y, Action onClick)
    {
        var g = Make(name, parent.transform, x, y, 150, 150);
        g.AddComponent<Image>().sprite = Art(name, iconArt);
        var button = g.AddComponent<Button>();
        if (onClick != null) button.onClick.AddListener(onClick);
        return button;
    }

    /// <summary>
    /// Gives the object an AnimatorUI with two states: 0 is where Make put it and 1 is (x, y). For
    /// Logo, SetState("logo", 1) tweens from (0, 450) to (0, 1300), and SetDefault snaps it back.
    /// It takes any component and returns the GameObject, so a component can be added in the same
    /// expression.
    /// </summary>
    static GameObject Animated(Component c, string key, float x, float y)
    {
        var g = c.gameObject;
        var animator = g.AddComponent<AnimatorUI>();
        animator.key = key;
        animator.states = new List<Vector2> { ((RectTransform)g.transform).anchoredPosition, new Vector2(x, y) };
        return g;
    }

    /// <summary>
    /// Every pixel is set one by one, so a 400×500 texture takes 200,000 SetPixel calls.
    /// </summary>
    static Texture2D White(int width, int height)
    {
        var t = new Texture2D(width, height);
        for (int y = 0; y < height; y++)
            for (int x = 0; x < width; x++) t.SetPixel(x, y, Color.white);
        return t;
    }

    /// <summary>
    /// The sprite covers the whole texture with a centred pivot. Sprites from one texture look
    /// alike, so the name is what tells them apart in show.
    /// </summary>
    static Sprite Art(string name, Texture2D texture)
    {
        var sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        sprite.name = name;
        return sprite;
    }

    /// <summary>
    /// Engine time advances in fixed frames of 1/60 s, seconds×60 of them rounded: wait 0.5 gives
    /// 30 frames and wait 0.001 none. The loop stops early once the game asks to quit.
    /// </summary>
    public void Run(float seconds)
    {
        for (int i = 0; i < Math.Round(seconds * 60) && !Application.quitRequested; i++) Engine.Frame(1f / 60);
    }

    /// <summary>
    /// Echoes the command, then runs it and one second of frames. wait runs only its own time, and
    /// a blank line or an unknown command runs no frames. An ArgumentException, such as Find's or
    /// Enum.Parse's, prints only its message. Any other error, such as a missing argument or a
    /// malformed number, goes to Debug.LogException, and the second of frames still follows.
    /// </summary>
    public void Do(string line)
    {
        Console.WriteLine("> " + line);
        var a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (a.Length == 0) return;
        try
        {
            switch (a[0])
            {
                case "wait": Run(float.Parse(a[1], CultureInfo.InvariantCulture)); return;
                case "click": Click(a[1]); break;
                case "down":
                case "move":
                // X and Y are optional. Without them the finger's last position is used, so "up
                // Tattoo1 0" lifts finger 0 where its last down or move left it. A finger not seen
                // before throws KeyNotFoundException.
                case "up": Touch(a[0], a[1], int.Parse(a[2]), a.Length > 4 ? new Vector2(float.Parse(a[3], CultureInfo.InvariantCulture), float.Parse(a[4], CultureInfo.InvariantCulture)) : fingers[int.Parse(a[2])]); break;
                // This only sets the key; the frames that run afterwards are what read it.
                case "key": Input.keyDown = Enum.Parse<KeyCode>(a[1]); break;
                case "show": foreach (var root in roots) Show(root.transform, root.name); break;
                default: Console.WriteLine("Unknown command: " + a[0]); return;
            }
        }
        catch (ArgumentException e) { Console.WriteLine(e.Message); }
        catch (Exception e) { Debug.LogException(e); }
        Run(1);
    }

    // The active object by name (depth first), then by child name or index: "TattooContent/2".
    public GameObject Find(string path)
    {
        var parts = path.Split('/');
        // The first part is searched in each root in turn, depth first and only through active
        // objects. GameObject's bool conversion skips the nulls.
        var g = roots.Select(r => Search(r.transform, parts[0])).FirstOrDefault(x => x);
        foreach (var part in parts.Skip(1))
        {
            if (!g) break;
            var t = g.transform;
            // Each later part goes down one level: a number picks that child index, and any other
            // text picks the first direct child with that name, active or not.
            g = int.TryParse(part, out var i) ? t.GetChild(i).gameObject : Enumerable.Range(0, t.childCount).Select(t.GetChild).FirstOrDefault(c => c.name == part)?.gameObject;
        }
        // A failed search or step ends here as an ArgumentException, which Do prints as a message.
        return g ? g : throw new ArgumentException("No active object " + path);
    }

    /// <summary>
    /// The search is pre-order: an object's own name is checked before its children's, and an
    /// inactive object hides its whole subtree, so PhotoOk can't be found while PhotoScreen is
    /// hidden. A name used many times, such as icon, gives the first match in this order.
    /// </summary>
    static GameObject Search(Transform t, string name)
    {
        if (!t.gameObject.activeInHierarchy) return null;
        if (t.name == name) return t.gameObject;
        return Enumerable.Range(0, t.childCount).Select(i => Search(t.GetChild(i), name)).FirstOrDefault(g => g);
    }

    void Click(string path)
    {
        var g = Find(path);
        var t = (RectTransform)g.transform;
        // The tap lands on the centre of the object's rect, converted to world space.
        Vector2 point = t.TransformPoint(t.rect.center);
        // Any raycast filter on the object itself can refuse the point, and then nothing is
        // clicked.
        if (g.GetComponents<ICanvasRaycastFilter>().Any(f => !f.IsRaycastLocationValid(point, Camera.main)))
        {
            Console.WriteLine("Tap refused by " + path);
            return;
        }
        var button = g.GetComponent<Button>();
        // Only onClick runs: no pointer handler is called and touchCount is untouched. An object
        // without a Button, or one that is not interactable, takes the click with no effect.
        if (button && button.interactable) button.onClick.Invoke();
    }

    void Touch(string kind, string path, int id, Vector2 point)
    {
        var g = Find(path);
        // Handlers are looked up on the named object only; nothing is passed on to its parents.
        var e = new PointerEventData { pointerId = id, position = point };
        // This is where the finger was before this command. A finger not yet seen counts as
        // pressed at the current point.
        var pressedAt = fingers.GetValueOrDefault(id, point);
        // Input and fingers are updated before any handler runs, so a handler that reads
        // Input.mousePosition sees the new point.
        Input.mousePosition = point;
        fingers[id] = point;
        if (kind == "down")
        {
            // touchCount counts the fingers between down and up, so a down without an up leaves it
            // raised.
            Input.touchCount++;
            foreach (var h in g.GetComponents<IPointerDownHandler>()) h.OnPointerDown(e);
        }
        else if (kind == "move")
        {
            // The drag begins where the finger was, as past Unity's small drag threshold.
            if (dragging.Add(id)) foreach (var h in g.GetComponents<IBeginDragHandler>()) h.OnBeginDrag(new PointerEventData { pointerId = id, position = pressedAt });
            // For example, "down Tattoo1 0 500 800" then "move Tattoo1 0 600 800" begins the drag
            // at (500, 800) and drags to (600, 800); later moves only drag.
            foreach (var h in g.GetComponents<IDragHandler>()) h.OnDrag(e);
        }
        else
        {
            foreach (var h in g.GetComponents<IPointerUpHandler>()) h.OnPointerUp(e);
            // End drag comes after pointer up and only if the finger moved. The finger's position
            // stays in fingers.
            if (dragging.Remove(id)) foreach (var h in g.GetComponents<IEndDragHandler>()) h.OnEndDrag(e);
            Input.touchCount--;
        }
    }

    /// <summary>
    /// Prints one line per active object, depth first: its path from the root and its anchored
    /// position, then its text, sprite and image alpha, group alpha and raw texture where present.
    /// An inactive object hides its subtree. Alphas show at most two decimals, so 1 prints as 1 and
    /// 0.333 as 0.33.
    /// </summary>
    static void Show(Transform t, string path)
    {
        if (!t.gameObject.activeInHierarchy) return;
        var line = path + " at " + ((RectTransform)t).anchoredPosition;
        var text = t.GetComponent<Text>();
        // Newlines become \n, so each object stays on one line.
        if (text) line += " text=\"" + text.text.Replace("\n", "\\n") + "\"";
        var image = t.GetComponent<Image>();
        if (image) line += " sprite=" + (image.sprite ? image.sprite.name : "none") + " alpha=" + image.color.a.ToString("0.##", CultureInfo.InvariantCulture);
        var group = t.GetComponent<CanvasGroup>();
        if (group) line += " group=" + group.alpha.ToString("0.##", CultureInfo.InvariantCulture);
        var raw = t.GetComponent<RawImage>();
        if (raw) line += " texture=" + raw.texture;
        Console.WriteLine(line);
        for (int i = 0; i < t.childCount; i++) Show(t.GetChild(i), path + "/" + t.GetChild(i).name);
    }
}
