/*
 * Builds each scene's objects in code and registers the builders with the engine under the scene
 * names from Units. Small helpers create a named object under a parent at a local position, a
 * sprite whose sprite carries only a name, a UI rect, a button or a label. BuildHome sets up the
 * sound and music controllers and the home buttons. BuildGamePlay puts the prefabs under an
 * inactive holder and hands them to PoolingManager, lays out the board, the three tray slots, the
 * popups and the score labels, and fills GamePlayBlockPuzzle's fields. Show and Picture in Game
 * read back the names, sprite names, sorting orders and scales set here.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Builds the Home and GamePlay scenes in code, as Unity would load them from scene files, and
    /// wires the fields the scripts use. Sprites and clips are blank placeholders with names.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// The grid prefab uses this layer, and InputHandle and GamePlayBlockPuzzle receive it as
        /// the mask 1 &lt;&lt; 8.
        /// </summary>
        public const int GridLayer = 8;
        /// <summary>
        /// The tray slots use this layer, and GamePlayBlockPuzzle receives it as the mask 1
        /// &lt;&lt; 9.
        /// </summary>
        public const int ItemLayer = 9;
        /// <summary>
        /// The order matches Item.ColorType, so spriteTile[(int)color] in Item.CreateForm picks the
        /// sprite named after that colour.
        /// </summary>
        static readonly string[] colours = { "Blue", "Green", "Orange", "Purple", "Red", "Yellow" };

        public static void Register()
        {
            // Game loads HOME_SCENE through this registration; GAMEPLAY_SCENE is built only when
            // something loads it.
            Engine.RegisterScene(Units.HOME_SCENE, BuildHome);
            Engine.RegisterScene(Units.GAMEPLAY_SCENE, BuildGamePlay);
        }

        /// <summary>
        /// A sprite holds only its name; Picture draws its first letter and Show prints it in
        /// brackets.
        /// </summary>
        static Sprite Art(string name) => new Sprite { name = name };

        static AudioClip Clip(string name) => new AudioClip { name = name };

        static Sprite[] Arts(params string[] names) => Array.ConvertAll(names, Art);

        static GameObject Obj(string name, Transform parent, float x, float y, params Type[] components)
        {
            var go = new GameObject(name, components);
            // The object is parented before the position is set, so x and y are relative to the
            // parent.
            go.transform.SetParent(parent);
            go.transform.localPosition = new Vector2(x, y);
            return go;
        }

        static SpriteRenderer Picture(string name, Transform parent, float x, float y, string art, int order)
        {
            var render = Obj(name, parent, x, y).AddComponent<SpriteRenderer>();
            render.sprite = Art(art);
            render.sortingOrder = order;
            return render;
        }

        static RectTransform UI(string name, Transform parent, float x, float y, bool active = true)
        {
            // Passing RectTransform as a component makes the object's transform that type, which
            // the cast relies on.
            var rt = (RectTransform)Obj(name, parent, 0, 0, typeof(RectTransform)).transform;
            rt.anchoredPosition = new Vector2(x, y);
            // Activity is applied last, so an inactive panel is still fully built and positioned.
            rt.gameObject.SetActive(active);
            return rt;
        }

        // A button is named after the handler its On Click calls.
        static Image Button(string handler, Transform parent, float x, float y, string art)
        {
            var image = UI(handler, parent, x, y).gameObject.AddComponent<Image>();
            image.sprite = Art(art);
            return image;
        }

        static Text Label(string name, Transform parent, float x, float y, string text)
        {
            var label = UI(name, parent, x, y).gameObject.AddComponent<Text>();
            label.text = text;
            return label;
        }

        static void MainCamera()
        {
            // Size 8 gives Picture a view 16 world units high, 32 rows. Each scene builds its own
            // camera.
            Obj("Main Camera", null, 0, 0).AddComponent<Camera>().orthographicSize = 8;
        }

        static void BuildHome()
        {
            MainCamera();

            var sound = Obj("SoundController", null, 0, 0).AddComponent<SoundController>();
            // Each source is a separate AudioSource on the SoundController's object, so two sounds
            // can play at once.
            AudioSource Source() => sound.gameObject.AddComponent<AudioSource>();
            sound._audio = Source();
            sound._audioSelect = Source();
            sound._audioClearItem = Source();
            sound._audioClearItem_1 = Source();
            sound._audioCombo = Source();
            sound._audioFaild = Source();
            sound._audioPopup = Source();
            sound._audioHighScore = Source();
            sound._audioCounter = Source();
            sound._audioFireWork = Source();
            sound.button = Clip("Button");
            sound.tapItem = Clip("Tap item");
            sound.dropItem = Clip("Drop item");
            sound.clearItem = Clip("Clear");
            // Makes five clips, "Combo 2" to "Combo 6", at indexes 0 to 4.
            sound.clipCombo = Array.ConvertAll(new[] { 2, 3, 4, 5, 6 }, n => Clip("Combo " + n));
            sound.showPopup = Clip("Popup show");
            sound.hidePopup = Clip("Popup hide");
            sound.highScore = Clip("High score");
            sound.soundLose = Clip("Lose");
            sound.counter = Clip("Count");
            sound.fireWork = Clip("Firework");

            var music = Obj("MusicController", null, 0, 0).AddComponent<MusicController>();
            music._audioBackground = music.gameObject.AddComponent<AudioSource>();
            music._audioBackground.clip = Clip("Music");
            // Looping is what Show uses to find this source and report the music state.
            music._audioBackground.loop = true;

            var canvas = UI("Canvas", null, 0, 0);
            var home = Obj("HomeController", null, 0, 0).AddComponent<HomeController>();
            home.vtSetting = new Vector2(-420, -820);
            home.vtMusic = new Vector2(-270, -820);
            home.vtSound = new Vector2(-120, -820);
            home.vtRate = new Vector2(30, -820);
            // The vt fields hold spots 150 apart along x, from -420 to 180, at y -820.
            home.vtExit = new Vector2(180, -820);
            Button("HomeController.ButtonPlay", canvas, 0, -200, "Play");
            // The Music, Sound, Rate, Exit and Setting buttons all start stacked at the Setting
            // spot (-420, -820).
            home.imgMusic = Button("HomeController.ButtonMusic", canvas, -420, -820, "Music");
            home.imgSound = Button("HomeController.ButtonSound", canvas, -420, -820, "Sound");
            home.rtMusic = (RectTransform)home.imgMusic.transform;
            home.rtSound = (RectTransform)home.imgSound.transform;
            home.rtRate = (RectTransform)Button("HomeController.ButtonRate", canvas, -420, -820, "Rate").transform;
            home.rtExit = (RectTransform)Button("HomeController.ButtonExit", canvas, -420, -820, "Exit").transform;
            Button("HomeController.ButtonSetting", canvas, -420, -820, "Setting");
            // Index 0 is the off sprite and index 1 the on sprite; the same applies to
            // spriteMusic.
            home.spriteSound = Arts("Sound off", "Sound on");
            home.spriteMusic = Arts("Music off", "Music on");
        }

        static void BuildGamePlay()
        {
            MainCamera();

            // Prefabs are assets: kept under an inactive holder, they are never updated.
            var prefabs = Obj("Prefabs", null, 0, 0).transform;
            // Children of the inactive holder stay out of play, while copies made from them are
            // activated by PoolingManager.GetFromPool.
            prefabs.gameObject.SetActive(false);
            var gridPrefab = Obj("Grid", prefabs, 0, 0);
            gridPrefab.layer = GridLayer;
            // The grid cell's renderer is on the same object as its Grid and its collider, so it
            // shares the grid layer the input mask selects.
            gridPrefab.AddComponent<Grid>().renderTile = gridPrefab.AddComponent<SpriteRenderer>();
            gridPrefab.AddComponent<BoxCollider2D>();
            // Tiles sort at 2, above hints at 1 and below effects at 3 and the firework at 4, so
            // Picture overdraws them in that order.
            var tilePrefab = Picture("Tile", prefabs, 0, 0, "Tile", 2);
            tilePrefab.gameObject.AddComponent<Tile>().render = tilePrefab;
            var scorePrefab = Obj("Score", prefabs, 0, 0).AddComponent<Score>();
            scorePrefab.txtScore = scorePrefab.gameObject.AddComponent<TextMesh>();
            scorePrefab.mesh = scorePrefab.gameObject.AddComponent<MeshRenderer>();

            var pooling = Obj("PoolingManager", null, 0, 0).AddComponent<PoolingManager>();
            pooling.objTile = tilePrefab.gameObject;
            pooling.objHelp = Picture("Hint", prefabs, 0, 0, "Hint", 1).gameObject;
            pooling.objScore = scorePrefab.gameObject;
            GameObject Effect(string colour) => Picture("Effect " + colour, prefabs, 0, 0, "Effect " + colour, 3).gameObject;
            pooling.objEffectBlue = Effect("blue");
            pooling.objEffectGreen = Effect("green");
            pooling.objEffectOrange = Effect("orange");
            pooling.objEffectPurple = Effect("purple");
            pooling.objEffectRed = Effect("red");
            pooling.objEffectYellow = Effect("yellow");
            // The firework prefab sits 1 unit up, at the board's centre height.
            pooling.objEffectFireworkWin = Picture("Firework", prefabs, 0, 1, "Win firework", 4).gameObject;

            var board = Obj("Board", null, 0, 1).transform;
            // Scaled to 8, the background covers 8x8 world units centred on the board at (0, 1),
            // behind everything at order -1.
            Picture("BoardBackground", board, 0, 0, ": board", -1).transform.localScale = Vector3.one * 8;
            var bottom = Obj("Bottom", null, 0, -6).transform;
            var items = new Item[3];
            for (int i = 0; i < 3; i++)
            {
                // The slots stand at x -3, 0 and 3, with y -6 taken from Bottom.
                var slot = Obj("Item " + i, bottom, 3 * i - 3, 0);
                slot.layer = ItemLayer;
                // Each slot's 3x3 collider is on the item layer for tray picks.
                slot.AddComponent<BoxCollider2D>().size = new Vector2(3, 3);
                items[i] = slot.AddComponent<Item>();
                items[i].tfContainer = Obj("Container", slot.transform, 0, 0).transform;
                // Tray pieces are shown at half size inside their containers.
                items[i].tfContainer.localScale = Vector3.one * 0.5f;
            }

            // The hand, TextPerfect and TapToClear sort at 5, above everything else, and all start
            // inactive.
            var hand = Picture("Hand", null, 0, 0, "Finger", 5).gameObject;
            hand.SetActive(false);
            var perfect = Picture("TextPerfect", null, 0, 0, "2 lines", 5);
            perfect.transform.localScale = new Vector3(3, 1, 1);
            var textPerfect = perfect.gameObject.AddComponent<TextPerfect>();
            textPerfect.render = perfect;
            // Five sprites, "2 lines" to "6 lines", at indexes 0 to 4.
            textPerfect.spriteChange = Arts("2 lines", "3 lines", "4 lines", "5 lines", "6 lines");
            perfect.gameObject.SetActive(false);
            var tapToClear = Picture("TapToClear", null, 0, -3.5f, "Tap to clear", 5);
            tapToClear.gameObject.SetActive(false);

            Obj("InputHandle", null, 0, 0).AddComponent<InputHandle>().touchInputMask = 1 << GridLayer;

            var canvas = UI("Canvas", null, 0, 0);
            var top = UI("Top", canvas, 0, 0);
            var txtScore = Label("Score", top, 0, 880, "0");
            var txtBestScore = Label("BestScore", top, 300, 880, "0");
            Button("PopupController.OnClickPause", top, -450, 880, "Pause");

            var popup = Obj("PopupController", null, 0, 0).AddComponent<PopupController>();
            // The panel and its three sub-panels start inactive; ClearJewel sits on the canvas
            // itself, outside the panel.
            var panel = UI("Popup", canvas, 0, 0, false);
            var animator = panel.gameObject.AddComponent<Animator>();
            popup.panelPopup = panel.gameObject;
            popup.objPopupPause = UI("PopupPause", panel, 0, 0, false).gameObject;
            var pause = popup.objPopupPause.transform;
            Button("PopupController.ButtonContinue", pause, 0, 200, "Continue");
            Button("PopupController.ButtonReset", pause, 0, 50, "Reset");
            Button("PopupController.ButtonHomePause", pause, 0, -100, "Home");
            popup.imgSound = Button("PopupController.ButtonSound", pause, -150, -250, "Sound");
            popup.imgMusic = Button("PopupController.ButtonMusic", pause, 150, -250, "Music");
            popup.spriteSound = Arts("Sound off", "Sound on");
            popup.spriteMusic = Arts("Music off", "Music on");

            popup.objGameOver = UI("GameOver", panel, 0, 0, false).gameObject;
            var gameOver = popup.objGameOver.transform;
            // Cup and Progress use Button only to get an Image; their names are not handler names.
            popup.objCup = Button("Cup", gameOver, 0, 450, "Trophy").gameObject;
            popup.txtScore = Label("GameOverScore", gameOver, 0, 300, "0");
            popup.txtBestScore = Label("GameOverBestScore", gameOver, 0, 150, "0");
            Button("PopupController.ButtonReplay", gameOver, -250, -200, "Replay");
            Button("PopupController.ButtonHomeGameOver", gameOver, 0, -200, "Home");
            Button("PopupController.LeaderBoard", gameOver, 250, -200, "Leaderboard");

            popup.objWatchVideo = UI("WatchVideo", panel, 0, 0, false).gameObject;
            var watch = popup.objWatchVideo.transform;
            popup.imgProgress = Button("Progress", watch, 0, 0, "Progress bar");
            Button("PopupController.ButtonWatchVideo", watch, 0, -150, "Watch video");
            Button("PopupController.ButtonExitPopupWatchVideo", watch, 300, 300, "X");

            popup.objClearJewel = UI("ClearJewel", canvas, 0, 700, false).gameObject;
            popup.txtCountClearJewel = Label("CountClearJewel", popup.objClearJewel.transform, 0, 0, "10  Jewels");
            popup.objtaptoClear = tapToClear;

            // Ties the three names to actions that switch on the pause, game-over and watch-video
            // sub-panels.
            animator.Bind("showpause", () => popup.objPopupPause.SetActive(true));
            animator.Bind("showgameover", () => popup.objGameOver.SetActive(true));
            animator.Bind("showwatchvideo", () => popup.objWatchVideo.SetActive(true));

            var game = Obj("GamePlayBlockPuzzle", null, 0, 0).AddComponent<GamePlayBlockPuzzle>();
            game.tfContainer = board;
            game.objGridPrefab = gridPrefab;
            game.item = items;
            game.spriteTile = Arts(colours);
            // Makes five frames per colour, "X blue fail 1" to "5", so Picture draws every frame
            // as X.
            Sprite[] Fail(string colour) => Arts(Array.ConvertAll(new[] { 1, 2, 3, 4, 5 }, n => "X " + colour + " fail " + n));
            game.spriteTileBlueFaild = Fail("blue");
            game.spriteTileGreenFaild = Fail("green");
            game.spriteTileOrangeFaild = Fail("orange");
            game.spriteTilePurpleFaild = Fail("purple");
            game.spriteTileRedFaild = Fail("red");
            game.spriteTileYellowFaild = Fail("yellow");
            // The 0.5 alpha used by Item.FadeInItem makes Picture draw a faded piece in lower
            // case.
            game.colorAlpha = new Color(1, 1, 1, 0.5f);
            game.colorShow = Color.white;
            game.txtScore = txtScore;
            game.txtBestScore = txtBestScore;
            game.textPerfect = textPerfect;
            game.rtTop = top;
            game.tfBottom = bottom;
            game.touchInputMaskItem = 1 << ItemLayer;
            game.touchInputMaskGrid = 1 << GridLayer;
            game.objHand = hand;
        }
    }
}
