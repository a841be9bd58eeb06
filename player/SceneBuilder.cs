// Builds the game's scene as the Unity scene file would: every object the scripts read, wired
// field by field, with blank placeholder sprites where the art is missing.
using System.Collections.Generic;
using Dallefen;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the components that Build wires up so that Session can drive them and read them back. Each
/// of the fourteen fields is assigned once in SceneBuilder.Build.
/// </summary>
public class Scene {
    public GameController game;
    public PlayerController player;
    public TextController texts;
    public GameBarsController bars;
    public MenuController menu;
    public ChestsController chests;
    public DailyRewardViewController daily;
    public NetworkTools network;
    public Card card;
    public IntroAnimation intro;
    public FpsMeter fps;
    public Text fpsText;
    public CanvasScaler canvasScaler;
    public Camera blurCamera;
}

public static class SceneBuilder {
    /// <summary>
    /// This is the default parent for Make. It is static, so Build clears it to null at the start,
    /// which puts the Main Camera at top level. Build then points it at the Canvas, so every later
    /// object made without an explicit parent ends up under the canvas.
    /// </summary>
    static Transform root;

    /// <summary>
    /// A null parent falls back to root, so Window and the menu background also land under the
    /// Canvas. Inactive objects are parented first and then switched off.
    /// </summary>
    static GameObject Make(string name, Transform parent = null, bool active = true) {
        var go = new GameObject(name);
        go.transform.parent = parent ?? root;
        if (!active) {
            go.SetActive(false);
        }
        return go;
    }

    /// <summary>
    /// Callers set sizeDelta and anchoredPosition on the result, so they expect the object to carry
    /// a RectTransform.
    /// </summary>
    static RectTransform Rect(GameObject go) {
        return go.GetComponent<RectTransform>();
    }

    /// <summary>
    /// Each call creates a new Sprite that has only a name. Two blanks with the same name are still
    /// different objects.
    /// </summary>
    static Sprite Blank(string name) {
        var sprite = new Sprite();
        sprite.name = name;
        return sprite;
    }

    /// <summary>
    /// Names are numbered from 0. For example, Blanks("card", 28) yields "card 0" through "card
    /// 27".
    /// </summary>
    static Sprite[] Blanks(string name, int count) {
        var sprites = new Sprite[count];
        for (int i = 0; i < count; i++) {
            sprites[i] = Blank(name + " " + i);
        }
        return sprites;
    }

    /// <summary>
    /// Adds an Image to the object and gives it a fresh blank sprite with the given name.
    /// </summary>
    static Image ImageOn(GameObject go, string spriteName) {
        var image = go.AddComponent<Image>();
        image.sprite = Blank(spriteName);
        return image;
    }

    /// <summary>
    /// Each AudioSource gets its own child object under the parent.
    /// </summary>
    static AudioSource Sound(string name, Transform parent) {
        return Make(name, parent).AddComponent<AudioSource>();
    }

    /// <summary>
    /// With withChild set, a "glow" child carrying its own ParticleSystem is made first. The system
    /// returned is the one on the named object, not the glow child.
    /// </summary>
    static ParticleSystem Particles(string name, Transform parent, bool withChild = false) {
        var go = Make(name, parent);
        if (withChild) {
            Make(name + " glow", go.transform).AddComponent<ParticleSystem>();
        }
        return go.AddComponent<ParticleSystem>();
    }

    /// <summary>
    /// The Image is added before AnimationScriptButton, because that script looks up the Image in
    /// its Awake. With canvas set, the button gets its own Canvas. Session.Cover checks the nearest
    /// Canvas up the parents, so only such a button, or one under a shared canvas like Bet buttons,
    /// can be lifted onto the tutorial layer apart from the root Canvas.
    /// </summary>
    static GameObject Button(string name, bool canvas, Transform parent = null) {
        var go = Make(name, parent);
        ImageOn(go, name);
        go.AddComponent<UnityEngine.UI.Button>();
        var anim = go.AddComponent<AnimationScriptButton>();
        anim.onSprite = Blank(name + " on");
        anim.offSprite = Blank(name + " off");
        anim.pressedSprite = Blank(name + " pressed");
        if (canvas) {
            go.AddComponent<Canvas>();
        }
        return go;
    }

    // A holder with an Image and AnimationScriptItem, and the Text that shows its value as child 0.
    static AnimationScriptItem Item(string name, Transform parent, out Text text) {
        var go = Make(name, parent);
        var item = go.AddComponent<AnimationScriptItem>();
        item.image = ImageOn(go, name);
        // The Text goes straight into the caller's out argument. This lets Build hand it directly
        // to a TextController field.
        text = Make(name + " text", go.transform).AddComponent<Text>();
        return item;
    }

    // A window that slides in from off-screen when it is activated.
    static GameObject Window(string name, bool active) {
        // The transform and AnimationSubscreen's defaultPosition field, set by name through
        // Host.SetField, both get x = -2000. The window therefore starts at the position its
        // animation treats as home.
        var go = Make(name, null, active);
        go.transform.position = new Vector3(-2000f, 0f, 0f);
        Host.SetField(go.AddComponent<AnimationSubscreen>(), "defaultPosition", new Vector3(-2000f, 0f, 0f));
        return go;
    }

    /// <summary>
    /// A gun is an empty object with a particle child; only its RectTransform is returned.
    /// </summary>
    static RectTransform Gun(string name, Transform parent) {
        var gun = Make(name, parent);
        Particles(name + " particles", gun.transform);
        return Rect(gun);
    }

    /// <summary>
    /// Each banner gets its own particles, two guns, three sounds and two background sprites. The
    /// type argument sets which kind of win the banner is for.
    /// </summary>
    static GameObject WinLogo(string name, AnimationWin.WinType type) {
        var go = Make(name);
        var win = go.AddComponent<AnimationWin>();
        win.winType = type;
        win.winParticles = Particles(name + " particles", go.transform);
        win.leftGun = Gun(name + " left gun", go.transform);
        win.rightGun = Gun(name + " right gun", go.transform);
        win.winSound = Sound(name + " win sound", go.transform);
        win.greatWinSound = Sound(name + " great win sound", go.transform);
        win.jackpotSound = Sound(name + " jackpot sound", go.transform);
        win.winBackgroundImg = ImageOn(Make(name + " background", go.transform), name + " background");
        win.winBgSprites = Blanks(name + " background", 2);
        return go;
    }

    /// <summary>
    /// Order matters here. The camera is made while root is null. The Canvas is created with new
    /// GameObject instead of Make, so it is not parented, and only then becomes root. soundEffects
    /// gathers AudioSources from the card (2), the win banners (9), the chests (2) and the daily
    /// rewards (2), which is 15 in all. It is handed to the player only at the end, after every
    /// builder has added to it.
    /// </summary>
    public static Scene Build(string timeUrl) {
        var scene = new Scene();
        root = null;
        List<AudioSource> soundEffects = new List<AudioSource>();

        Make("Main Camera", null).AddComponent<Camera>();
        var canvas = new GameObject("Canvas");
        root = canvas.transform;
        canvas.AddComponent<Canvas>();
        scene.canvasScaler = canvas.AddComponent<CanvasScaler>();
        canvas.AddComponent<CanvasResizer>();

        var networkObject = Make("NetworkTools");
        scene.network = networkObject.AddComponent<NetworkTools>();
        // A null timeUrl leaves NetworkTools' own URL in place.
        if (timeUrl != null) {
            scene.network.URL = timeUrl;
        }

        var playerObject = Make("PlayerController");
        scene.player = playerObject.AddComponent<PlayerController>();

        // The reels: nine cells in their frame, the eleven symbols and the nine paylines.
        var frame = Make("Reels frame");
        Rect(frame).sizeDelta = new Vector2(820f, 735f);
        Rect(frame).anchoredPosition = new Vector2(0f, 120f);
        scene.bars = frame.AddComponent<GameBarsController>();
        // Session.Status reads cells[reel * 3 + row], so cell i is reel i / 3 and row i % 3. For
        // example, cell 5 is the second reel's third row. Cells get an Image with no sprite,
        // unlike the symbols.
        scene.bars.cells = new ItemDefinition[9];
        for (int i = 0; i < 9; i++) {
            var cell = Make("Cell " + i, frame.transform);
            var image = cell.AddComponent<Image>();
            scene.bars.cells[i] = cell.AddComponent<ItemDefinition>();
            cell.AddComponent<AnimationScriptItem>().image = image;
        }
        scene.bars.symbols = new ItemDefinition[11];
        var symbols = Make("Symbols", frame.transform);
        // Each symbol's name and type come from casting i to ItemType, so symbols[i].type is
        // (ItemType)i.
        for (int i = 0; i < 11; i++) {
            var type = (ItemDefinition.ItemType)i;
            var symbol = Make(type.ToString(), symbols.transform);
            ImageOn(symbol, type.ToString());
            scene.bars.symbols[i] = symbol.AddComponent<ItemDefinition>();
            scene.bars.symbols[i].type = type;
        }
        var paylines = Make("Paylines", frame.transform);
        scene.bars.paylinesCanvas = paylines.AddComponent<Canvas>();
        // Object names run from "Payline 1" to "Payline 9", while array indices run from 0 to 8.
        // Session accepts "payline 1" to "payline 9" and passes the number on unchanged.
        scene.bars.paylines = new GameObject[9];
        for (int i = 0; i < 9; i++) {
            scene.bars.paylines[i] = Make("Payline " + (i + 1), paylines.transform);
        }

        var blur = Make("Blur Camera");
        scene.blurCamera = blur.AddComponent<Camera>();
        // The blur camera's resizer is given the reels frame by field name.
        Host.SetField(blur.AddComponent<BlurCameraResizer>(), "resizeToThisObject", frame);

        // Texts: each value sits in a highlighted holder under the common text canvas.
        var textHolder = Make("Common text holder");
        var commonTextHolder = textHolder.AddComponent<Canvas>();
        var textsObject = Make("TextController");
        scene.texts = textsObject.AddComponent<TextController>();
        // Item's out argument fills each TextController field directly. The returned
        // AnimationScriptItem holders go to GameController further down.
        var betText = Item("Bet", textHolder.transform, out scene.texts.betText);
        var winText = Item("Win", textHolder.transform, out scene.texts.winText);
        var lineText = Item("Lines", textHolder.transform, out scene.texts.linesText);
        var totalText = Item("Total bet", textHolder.transform, out scene.texts.totalBetText);
        var coinsText = Item("Coins", textHolder.transform, out scene.texts.coinsText);
        var freeSpins = Item("Free spins", textHolder.transform, out scene.texts.freeSpinsText);
        // Only the free spins text gets a starting value. The other five keep the Text's default.
        scene.texts.freeSpinsText.text = "0";

        var gameObject = Make("GameController");
        var game = scene.game = gameObject.AddComponent<GameController>();
        gameObject.AddComponent<AudioSource>();
        var coins = gameObject.AddComponent<AnimationCoins>();
        game.coinsSmallAnim = Make("Coins small anim");
        coins.coinsCanvas = game.coinsSmallAnim.AddComponent<Canvas>();
        // The five coins sit under coinsSmallAnim, whose Canvas is the one AnimationCoins lifts
        // onto the Tutorial layer.
        coins.coins = new Image[5];
        for (int i = 0; i < coins.coins.Length; i++) {
            coins.coins[i] = ImageOn(Make("Coin " + i, game.coinsSmallAnim.transform), "coin");
        }

        // Spin, Red, Black and Take win each get their own Canvas. Plus and Minus share the Bet
        // buttons canvas. Line, Pause, the hold buttons and Paytable fall back to the root Canvas.
        // The objects named "Hold 1" to "Hold 3" go to the fields hold0button to hold2button.
        game.spinButton = Button("Spin", true);
        game.lineButton = Button("Line", false);
        var betButtons = Make("Bet buttons");
        betButtons.AddComponent<Canvas>();
        game.plusButton = Button("Plus", false, betButtons.transform);
        game.minusButton = Button("Minus", false, betButtons.transform);
        game.redButton = Button("Red", true);
        game.blackButton = Button("Black", true);
        game.pauseButton = Button("Pause", false);
        game.takeWinButton = Button("Take win", true);
        game.hold0button = Button("Hold 1", false);
        game.hold1button = Button("Hold 2", false);
        game.hold2button = Button("Hold 3", false);
        game.paytableButton = Button("Paytable", false);

        var logo = Make("Top logo");
        game.topLogo = Rect(logo);
        game.logoLeftGun = Rect(Make("Logo left gun", logo.transform));
        game.logoRightGun = Rect(Make("Logo right gun", logo.transform));

        game.freeSpinsTextHolder = freeSpins.gameObject;
        game.betText = betText;
        game.winText = winText;
        game.lineText = lineText;
        game.totalText = totalText;
        game.coinsText = coinsText;
        game.commonTextHolder = commonTextHolder;

        // The card has its own Canvas, a back image, and 28 blank card sprites set on cardSprite
        // by name.
        game.card = Make("Card");
        ImageOn(game.card, "card back");
        game.card.AddComponent<Canvas>();
        scene.card = game.card.AddComponent<Card>();
        Host.SetField(scene.card, "cardSprite", Blanks("card", 28));
        scene.card.flipSound = Sound("Card flip sound", game.card.transform);
        scene.card.loseSound = Sound("Card lose sound", game.card.transform);
        scene.card.noWinSmile = Make("No win smile", game.card.transform).transform;
        soundEffects.Add(scene.card.flipSound);
        soundEffects.Add(scene.card.loseSound);

        game.winLogo = WinLogo("Win logo", AnimationWin.WinType.NORMAL);
        game.greatWinLogo = WinLogo("Great win logo", AnimationWin.WinType.GREAT);
        game.jackpotLogo = WinLogo("Jackpot logo", AnimationWin.WinType.JACKPOT);
        // Each banner contributes all three of its sounds, which makes 9 entries.
        foreach (var banner in new[] { game.winLogo, game.greatWinLogo, game.jackpotLogo }) {
            var win = banner.GetComponent<AnimationWin>();
            soundEffects.AddRange(new[] { win.winSound, win.greatWinSound, win.jackpotSound });
        }

        var introObject = Make("Intro");
        Rect(introObject).sizeDelta = new Vector2(1080f, 1920f);
        ImageOn(introObject, "intro background");
        // The same component is stored in scene.intro and game.intro. Session treats the intro as
        // open, covering every tap, while its object is active. Its 1080×1920 size equals the
        // default screen size in Session.Load.
        var intro = scene.intro = game.intro = introObject.AddComponent<IntroAnimation>();
        intro.logo = Rect(Make("Intro logo", introObject.transform));
        intro.leftGun = Rect(Make("Intro left gun", introObject.transform));
        intro.rightGun = Rect(Make("Intro right gun", introObject.transform));
        intro.leftParticles = Particles("Intro left particles", intro.leftGun);
        intro.rightParticles = Particles("Intro right particles", intro.rightGun);

        // The tutorial: an overlay, and a dialog whose child 0 holds the text and the button.
        game.tutorialOverlay = Make("Tutorial overlay", null, false);
        // The tutorial dialog is an inactive Window, so it starts off-screen as well as hidden.
        game.tutorialDialog = Window("Tutorial dialog", false);
        var dialogPanel = Make("Tutorial panel", game.tutorialDialog.transform);
        game.tutorialDialogText = Make("Tutorial text", dialogPanel.transform).AddComponent<Text>();
        game.tutorialDialogButton = Button("Tutorial next", false, dialogPanel.transform);
        game.bubonPanel = Make("Bubon panel");
        game.bubonRam = Make("Bubon ram");
        game.bubonRam.AddComponent<Canvas>();
        // Each payline number column gets its own Canvas.
        game.paylineNumbersLeft = Make("Payline numbers left");
        game.paylineNumbersLeft.AddComponent<Canvas>();
        game.paylineNumbersRight = Make("Payline numbers right");
        game.paylineNumbersRight.AddComponent<Canvas>();

        // All four windows start inactive. Session decides whether they are open from activeSelf.
        game.paytablePaylinesWindow = Window("Paytable", false);
        game.exitGameWindow = Window("Exit game dialog", false);
        game.lostGameWindow = Window("Lost game dialog", false);
        game.menuWindow = Window("Menu", false);
        // MenuController sits on the menu window itself. Its pages are built as children of that
        // window.
        scene.menu = BuildMenu(game.menuWindow);

        // The chest window is made with Make rather than Window, so it stays active. Session
        // therefore judges it open by its scale. Session's "chest N" range comes from the array
        // length, so changing the 6 changes the accepted numbers.
        game.chestWindow = Make("Chests");
        scene.chests = game.chestWindow.AddComponent<ChestsController>();
        BuildChests(scene.chests, 6, soundEffects);

        var dailyObject = Make("Daily rewards");
        // The same controller is stored in scene.daily and game.dailyRewardsViewController.
        scene.daily = game.dailyRewardsViewController = dailyObject.AddComponent<DailyRewardViewController>();
        BuildDaily(scene.daily, soundEffects);

        game.gameBarsController = scene.bars;
        game.rateUsDialog = Make("Rate us dialog").AddComponent<RateUsDialog>();

        var debug = Make("Debug text");
        // One debug object holds the Text shared by game.debugText and scene.fpsText, plus the
        // FpsMeter. Status prints this Text as its fps line.
        scene.fpsText = game.debugText = debug.AddComponent<Text>();
        scene.fps = debug.AddComponent<FpsMeter>();

        // The list is copied into an array only now, once all four sound groups have been added.
        scene.player.sounds = soundEffects.ToArray();
        return scene;
    }

    /// <summary>
    /// Only the main menu starts active. The options and sub menus start inactive and are placed at
    /// local x = 1440. The four pages under the sub menu also start inactive.
    /// </summary>
    static MenuController BuildMenu(GameObject window) {
        var menu = window.AddComponent<MenuController>();
        menu.mainMenu = Make("Main menu", window.transform);
        menu.optionsMenu = Make("Options menu", window.transform, false);
        menu.subMenu = Make("Sub menu", window.transform, false);
        menu.optionsMenu.transform.localPosition = new Vector3(1440f, 0f, 0f);
        menu.subMenu.transform.localPosition = new Vector3(1440f, 0f, 0f);
        menu.Instructions = Make("Instructions", menu.subMenu.transform, false);
        menu.Languages = Make("Languages", menu.subMenu.transform, false);
        menu.ResetGame = Make("Reset game", menu.subMenu.transform, false);
        menu.about = Make("About", menu.subMenu.transform, false);
        menu.background = Make("Menu background", null, false);
        menu.instructionsScroll = menu.Instructions.AddComponent<ScrollRect>();
        menu.langButtonsList = new List<AnimationScriptItem>();
        // The six language items are made in this order, which matches Session's "lang 0" to "lang
        // 5". Their Text outputs are discarded.
        foreach (var code in new[] { "en", "de", "es", "fr", "it", "pt-BR" }) {
            menu.langButtonsList.Add(Item("Language " + code, menu.Languages.transform, out _));
        }
        // Status reads these two buttons with GetComponentInChildren<Text>, which finds the text
        // child that Item made.
        menu.musicButton = Item("Music", menu.optionsMenu.transform, out _).gameObject;
        menu.soundsButton = Item("Sounds", menu.optionsMenu.transform, out _).gameObject;
        return menu;
    }

    /// <summary>
    /// chests and rewardImg are parallel arrays of the given count. Each chest gets a reward image,
    /// and that image gets a Text child.
    /// </summary>
    static void BuildChests(ChestsController chests, int count, List<AudioSource> soundEffects) {
        var go = chests.gameObject;
        go.transform.position = new Vector3(-6.6667f, 0f, 0f);
        chests.background = Make("Chests background", go.transform);
        chests.chestWindow = Make("Chests window", go.transform);
        chests.chests = new RectTransform[count];
        chests.rewardImg = new Image[count];
        for (int i = 0; i < count; i++) {
            var chest = Make("Chest " + (i + 1), chests.chestWindow.transform);
            ImageOn(chest, "chest");
            chests.chests[i] = Rect(chest);
            chests.rewardImg[i] = ImageOn(Make("Chest reward " + (i + 1), chest.transform), "reward");
            Make("Chest reward text " + (i + 1), chests.rewardImg[i].transform).AddComponent<Text>();
        }
        // The chests get 3 reward background sprites and 8 opening frames.
        chests.rewardBackgroundSprites = Blanks("chest reward", 3);
        chests.chestOpenAnimation = Blanks("chest opening", 8);
        chests.winChestParticle = Particles("Chest win particles", go.transform, true);
        chests.openSound = Sound("Chest open sound", go.transform);
        chests.loseSound = Sound("Chest lose sound", go.transform);
        soundEffects.Add(chests.openSound);
        soundEffects.Add(chests.loseSound);
    }

    /// <summary>
    /// The daily view always has 15 days. This matches the 1 to 15 range that Session accepts for
    /// "daily N".
    /// </summary>
    static void BuildDaily(DailyRewardViewController daily, List<AudioSource> soundEffects) {
        var go = daily.gameObject;
        go.transform.position = new Vector3(-6.6667f, 0f, 0f);
        daily.background = Make("Daily background", go.transform);
        daily.chestWindow = Make("Daily window", go.transform);
        daily.dialog = Rect(Make("Daily dialog", daily.chestWindow.transform));
        daily.chests = new RectTransform[15];
        daily.rewardImg = new Image[15];
        for (int i = 0; i < 15; i++) {
            // A day's holder: the chest, its reward, and the index badge with the day's number.
            var holder = Make("Day " + (i + 1), daily.chestWindow.transform);
            var chest = Make("Day chest " + (i + 1), holder.transform);
            ImageOn(chest, "daily chest");
            daily.chests[i] = Rect(chest);
            daily.rewardImg[i] = ImageOn(Make("Day reward " + (i + 1), holder.transform), "reward");
            Make("Day reward text " + (i + 1), daily.rewardImg[i].transform).AddComponent<Text>();
            var index = Make("Day index " + (i + 1), holder.transform);
            ImageOn(index, "day index");
            // The badge shows the 1-based day. For example, index 0 gets "1".
            Make("Day index text " + (i + 1), index.transform).AddComponent<Text>().text = "" + (i + 1);
        }
        daily.rewardBackgroundSprites = Blanks("daily reward", 3);
        daily.chestOpenAnimation = Blanks("daily chest opening", 8);
        daily.winChestParticle = Particles("Daily win particles", go.transform, true);
        daily.openSound = Sound("Daily open sound", go.transform);
        daily.loseSound = Sound("Daily lose sound", go.transform);
        soundEffects.Add(daily.openSound);
        soundEffects.Add(daily.loseSound);
    }
}
