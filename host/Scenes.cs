// The scene builders: what each scene holds (scripts with their inspector fields, UI, buttons wired as a scene wires them, and the prefabs).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Dreamteck.Splines;
using UnityEngine;
using UnityEngine.UI;

static class Scenes
{
    /// <summary>
    /// These are the field types Fill can create. Matching is by exact type, so a field of any
    /// other type, including a subclass of one of these, is left alone.
    /// </summary>
    static readonly Type[] UiTypes = { typeof(GameObject), typeof(Text), typeof(Image), typeof(Slider), typeof(RectTransform), typeof(Button), typeof(CanvasGroup), typeof(ParticleSystem), typeof(ScrollRect), typeof(Transform) };
    /// <summary>
    /// Holds the current scene's canvas, set by Canvas(). Button and Fill parent new objects under
    /// it, so each builder that uses them calls Canvas() first. The field is static and keeps its
    /// value from one scene build to the next.
    /// </summary>
    static Transform canvas;

    /// <summary>
    /// The keys are the scene names that Main accepts as its first argument and passes to
    /// SceneManager.LoadScene.
    /// </summary>
    internal static void Register()
    {
        EngineLoop.sceneBuilders["StagesPlayScene"] = StagesPlayScene;
        EngineLoop.sceneBuilders["PlayScene"] = PlayScene;
        EngineLoop.sceneBuilders["LevelPlayScene"] = LevelPlayScene;
        EngineLoop.sceneBuilders["Demos"] = Demos;
    }

    /// <summary>
    /// Prints a line for each play manager whose instance is set. In the level scene the level id
    /// gets " won" when the win popup is active, otherwise " lost" when the game over popup is,
    /// otherwise nothing; won is checked first.
    /// </summary>
    internal static void ReportScore()
    {
        if (StageGameManager.instance != null) Console.WriteLine("score: " + StageGameManager.instance.score);
        if (GameManager.instance != null) Console.WriteLine("score: " + GameManager.instance.score + ", best: " + PlayerPrefs.GetInt("best"));
        if (LevelsGameManager.instance != null)
            Console.WriteLine("level: " + LevelManager.instance.GetCurrentLevel()?.id + (LevelsGameManager.instance.winPopup.activeSelf ? " won" : LevelsGameManager.instance.gameOverPopup.activeSelf ? " lost" : ""));
    }

    // ---- helpers

    static GameObject Obj(string name, Transform parent = null, bool asset = false)
    {
        // Templates are made with asset set, and Program's Tap, Drag and Show skip any object
        // whose IsAsset is set.
        var g = new GameObject(name) { isAsset = asset };
        // Passing false to SetParent keeps the local transform values, so a new child starts at
        // its parent's origin.
        if (parent != null) g.transform.SetParent(parent, false);
        return g;
    }

    static GameObject Inactive(string name, Transform parent)
    {
        var g = Obj(name, parent);
        g.SetActive(false);
        return g;
    }

    static Material Mat(string name, Color c)
    {
        var m = new Material { name = name };
        m.color = c;
        return m;
    }

    static Button Button(string name, Transform parent, Action onClick)
    {
        // A null parent falls back to the canvas. The Image is added before the Button, the same
        // order Fill uses for Button fields.
        var g = Obj(name, parent ?? canvas);
        g.AddComponent<Image>();
        var b = g.AddComponent<Button>();
        b.onClick.Add(onClick);
        return b;
    }

    /// <summary>Gives every empty UI, object and particle field of the script a fresh object named after the field.</summary>
    static void Fill(Component script)
    {
        // Only public instance fields declared on the script's own class are visited, so inherited
        // fields are never filled.
        foreach (var f in script.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
        {
            // A field that is already assigned, such as playerSphere set in Ball or a popup a
            // builder wires by hand, is skipped. Builders therefore assign their own objects first
            // and call Fill last.
            if (!UiTypes.Contains(f.FieldType) || f.GetValue(script) as UnityEngine.Object != null) continue;
            // The new object is named after the script's type and the field, joined by a dot, and
            // it is placed under the current canvas.
            var g = Obj(script.GetType().Name + "." + f.Name, canvas);
            // GameObject and Transform fields get the object itself or its transform. Every other
            // type is added as a component, and a Button field gets an Image first.
            if (f.FieldType == typeof(GameObject)) f.SetValue(script, g);
            else if (f.FieldType == typeof(Transform)) f.SetValue(script, g.transform);
            else
            {
                if (f.FieldType == typeof(Button)) g.AddComponent<Image>();
                f.SetValue(script, g.AddComponent(f.FieldType));
            }
        }
    }

    static GameObject Canvas()
    {
        // The transform of this object becomes the parent that Button and Fill use until the next
        // scene build calls Canvas() again.
        var c = Obj("Canvas");
        c.AddComponent<RectTransform>();
        canvas = c.transform;
        return c;
    }

    /// <summary>
    /// Returns a new list on every read, so each user (camera background colours, road materials,
    /// the colour tweener) gets its own three colours.
    /// </summary>
    static List<Color> Colors => new List<Color> { new Color(0.9f, 0.4f, 0.5f), new Color(0.3f, 0.6f, 0.9f), new Color(0.5f, 0.8f, 0.4f) };

    /// <summary>A camera pivot that follows the ball, with the camera itself below it.</summary>
    static GameObject CameraRig(out CameraShake shaker, out Skybox skybox)
    {
        var pivot = Obj("CameraPivot");
        // The camera is a child of the pivot at local (0, 6, -8), six up and eight back, so moving
        // or turning the pivot carries the camera with it. The MainCamera tag lets Camera.main
        // find it.
        var cam = Obj("Main Camera", pivot.transform);
        cam.tag = "MainCamera";
        cam.transform.localPosition = new Vector3(0f, 6f, -8f);
        cam.AddComponent<Camera>();
        shaker = cam.AddComponent<CameraShake>();
        cam.AddComponent<CameraFloater>();
        skybox = cam.AddComponent<Skybox>();
        return pivot;
    }

    /// <summary>The ball: the controller with its rigidbody and sphere, the visible sphere beside it.</summary>
    static GameObject Ball<T>(Vector3 at, out T controller) where T : Component
    {
        var ball = Obj("Player");
        ball.transform.position = at;
        ball.AddComponent<Rigidbody>();
        ball.AddComponent<SphereCollider>().radius = 0.5f;
        controller = ball.AddComponent<T>();
        var sphere = Obj("PlayerSphere");
        sphere.AddComponent<MeshRenderer>().sharedMaterial = Mat("Ball", Color.white);
        // T must have a public field named playerSphere, because GetField returns null otherwise
        // and SetValue then throws. The field is set before Fill so Fill leaves it alone. Fill
        // then creates the controller's other empty fields of the listed types.
        typeof(T).GetField("playerSphere").SetValue(controller, sphere);
        Fill(controller);
        return ball;
    }

    static GameObject BallPrefab()
    {
        var prefab = Obj("DefaultBallPrefab", null, true);
        prefab.AddComponent<MeshRenderer>().sharedMaterial = Mat("Ball", Color.white);
        return prefab;
    }

    static void SkinsAndAssets()
    {
        // These are stored under Resources.assets keys so later Resources.Load calls with the same
        // paths find them. There is one font material per suffix, for example
        // Fonts/NotoFontMat-jap.
        Resources.assets["Balls/DefaultBallPrefab"] = BallPrefab();
        foreach (var font in new[] { "", "-jap", "-cht", "-chs" }) Resources.assets["Fonts/NotoFontMat" + font] = new Material { name = "NotoFontMat" + font };
    }

    static void SkinMenu(Transform parent)
    {
        var root = Obj("SkinMenu", parent);
        var menu = root.AddComponent<SkinMenuController>();
        var group = Obj("SkinMenuGroup", root.transform);
        menu.menuGroup = group.AddComponent<CanvasGroup>();
        var content = Obj("SkinContent", group.transform);
        menu.scrollContent = content.AddComponent<RectTransform>();
        content.AddComponent<HorizontalLayoutGroup>();
        // The skin button template is an asset with no parent, so Tap and Show never pick the
        // template itself. Lock, Selected and New are its children.
        var prefab = Obj("SkinButton", null, true);
        prefab.AddComponent<Image>();
        prefab.AddComponent<Button>();
        var skin = prefab.AddComponent<SkinButton>();
        skin.lockImg = Obj("Lock", prefab.transform);
        skin.selectedImg = Obj("Selected", prefab.transform);
        skin.newImg = Obj("New", prefab.transform);
        menu.skinButtonPrefab = prefab;
        // The popup is parented to the canvas, not to the menu, and it starts inactive.
        menu.popup = Inactive("Popup", canvas);
        menu.popup.AddComponent<CanvasGroup>();
        menu.popupUseButton = Button("PopupUse", menu.popup.transform, menu.PopupUse);
        menu.popupOkButton = Button("PopupOk", menu.popup.transform, menu.HidePopup);
        menu.useButton = Button("Use", group.transform, menu.Use).gameObject;
        menu.buyButton = Button("Buy", group.transform, menu.Buy).gameObject;
        menu.buyPremiumButton = Button("BuyPremium", group.transform, menu.BuyPremium).gameObject;
        menu.ballButton = Button("Balls", group.transform, menu.ChangeToBallsMenu);
        menu.roadButton = Button("Roads", group.transform, menu.ChangeToRoadMenu);
        menu.gateButton = Button("Gates", group.transform, menu.ChangeToGateMenu);
        // SkinsClose hides the menu from inside its group, while Skins sits on the given parent
        // and opens the menu.
        Button("SkinsClose", group.transform, menu.Hide);
        Button("Skins", parent, menu.Show);
        Fill(menu);
    }

    /// <summary>
    /// current picks the handler for the Levels button: ShowCurrentLevel when true, used by
    /// LevelPlayScene, and Show when false, used by PlayUi.
    /// </summary>
    static void LevelMenu(Transform parent, bool current)
    {
        var root = Obj("LevelMenu", parent);
        var menu = root.AddComponent<LevelMenuController>();
        var group = Obj("LevelMenuGroup", root.transform);
        menu.menuGroup = group.AddComponent<CanvasGroup>();
        var scroll = Obj("LevelScroll", group.transform);
        menu.scrollRect = scroll.AddComponent<ScrollRect>();
        var content = Obj("LevelContent", scroll.transform);
        menu.scrollContent = content.AddComponent<RectTransform>();
        content.AddComponent<HorizontalLayoutGroup>();
        var prefab = Obj("LevelButton", null, true);
        prefab.AddComponent<Image>();
        prefab.AddComponent<Button>();
        var lb = prefab.AddComponent<LevelButton>();
        lb.completedSprite = new Sprite { name = "Completed" };
        lb.notCompletedSprite = new Sprite { name = "NotCompleted" };
        lb.newImg = Obj("New", prefab.transform);
        lb.completedImg = Obj("Completed", prefab.transform);
        lb.leveNumberText = Obj("Number", prefab.transform).AddComponent<Text>();
        menu.levelButtonPrefab = prefab;
        menu.playButton = Button("PlayLevel", group.transform, menu.PlayLevel).gameObject;
        Button("LevelsClose", group.transform, menu.Hide);
        menu.levelButtonParent = Obj("LevelButtonParent", parent);
        // The Levels button sits on its own LevelButtonParent object, and levelMenuButton keeps
        // that button's Image rather than the Button.
        menu.levelMenuButton = Button("Levels", menu.levelButtonParent.transform, current ? menu.ShowCurrentLevel : menu.Show).image;
        Fill(menu);
    }

    static void Animations(Transform parent)
    {
        // TextureScroll goes on the canvas object itself. The other widgets are children of the
        // canvas, and AndroidPrivacy starts inactive.
        parent.gameObject.AddComponent<TextureScroll>();
        var colors = Obj("ColorTweener", parent);
        colors.AddComponent<Image>();
        colors.AddComponent<ColorTweener>().colors = Colors;
        var alternator = Obj("ImageAlternator", parent);
        alternator.AddComponent<Image>();
        var alt = alternator.AddComponent<ImageAlternator>();
        alt.sprites = new List<Sprite> { new Sprite { name = "Frame1" }, new Sprite { name = "Frame2" } };
        alt.timeBetweenImages = 0.5f;
        var scroll = Obj("ImageScroll", parent).AddComponent<ImageScroll>();
        scroll.ScrollRate = 50f;
        Fill(scroll);
        var shine = Obj("Shine", parent);
        shine.AddComponent<RectTransform>();
        shine.AddComponent<ShineAnimate>();
        var stats = Obj("LiveStats", parent).AddComponent<LiveStats>();
        Fill(stats);
        Obj("AndroidEnabler", parent).AddComponent<AndroidEnabler>();
        Obj("AndroidDisabler", parent).AddComponent<AndroidDisabler>();
        Inactive("AndroidPrivacy", parent).AddComponent<AndroidPrivacyEnabler>();
        var buttons = Obj("ButtonManager", parent).AddComponent<ButtonManager>();
        Fill(buttons);
    }

    static SkinMatController SkinMats(Transform parent)
    {
        var mats = Obj("SkinMatController", parent).AddComponent<SkinMatController>();
        // SkinMatController gets a single RoadSide material in its list, plus a separate shared
        // glass material.
        mats.materials = new List<Material> { Mat("RoadSide", Color.white) };
        mats.glassMat = Mat("GlassShared", Color.white);
        return mats;
    }

    static GameObject CoinPrefab()
    {
        var coin = Obj("Coin", null, true);
        // The coin is tagged Currency and has a trigger sphere of radius 1, so contact with it is
        // reported as a trigger rather than a collision. VisualParent and Particles are child
        // objects.
        coin.tag = "Currency";
        var trigger = coin.AddComponent<SphereCollider>();
        trigger.isTrigger = true;
        trigger.radius = 1f;
        var spin = coin.AddComponent<CurrencySpin>();
        spin.VisualParent = Obj("Visual", coin.transform);
        spin.Particles = Obj("Particles", coin.transform);
        return coin;
    }

    // ---- scenes

    /// <summary>A road chunk prefab: spline, surface, renderer, collider on layer "spline", coloured materials, and the chunk script.</summary>
    static T ChunkPrefab<T>(out SplineComputer sc, out MaterialController materials) where T : Component
    {
        var chunk = Obj("SplineChunk", null, true);
        // The layer is looked up by name, so the chunk shares the spline layer with the roads that
        // Road builds.
        chunk.layer = LayerMask.NameToLayer("spline");
        sc = chunk.AddComponent<SplineComputer>();
        chunk.AddComponent<ExtrudeMesh>();
        var renderer = chunk.AddComponent<MeshRenderer>();
        renderer.sharedMaterial = Mat("Road", Color.white);
        chunk.AddComponent<MeshCollider>();
        materials = chunk.AddComponent<MaterialController>();
        // Makes three road materials, Road0 to Road2, one for each colour in Colors. mr points at
        // the chunk's own renderer.
        materials.materials = Colors.Select((c, i) => Mat("Road" + i, c)).ToList();
        materials.mr = renderer;
        return chunk.AddComponent<T>();
    }

    /// <summary>A numbered gate: tagged BreakableGlass, its number on a TextMesh.</summary>
    static GameObject GatePrefab(string name)
    {
        var gate = Obj(name, null, true);
        gate.tag = "BreakableGlass";
        gate.AddComponent<MeshRenderer>();
        // The collider is an 8 by 8 slab 0.3 thick. The number text and the perfect zone are child
        // objects.
        gate.AddComponent<BoxCollider>().size = new Vector3(8f, 0.3f, 8f);
        var checkpoint = gate.AddComponent<Checkpoint>();
        checkpoint.numberText = Obj("Number", gate.transform).AddComponent<TextMesh>();
        checkpoint.perfectZone = Obj("PerfectZone", gate.transform);
        return gate;
    }

    /// <summary>The play screens' common parts: start, game over with the continue countdown, revive, remove ads.</summary>
    static void PlayUi(Transform ui, Component manager, Action start, Action retry, Action resume, Action carryOn)
    {
        // The manager is used through dynamic because StageGameManager and GameManager are
        // separate types with the same field names. Names bind at run time, so a manager lacking
        // one of these fields throws here, not at compile time.
        dynamic m = manager;
        m.tutorial = Obj("Tutorial", ui);
        Button("Play", m.tutorial.transform, start);
        var logo = Obj("Logo", m.tutorial.transform);
        logo.AddComponent<Image>();
        logo.AddComponent<LocalizedImage>().key = "logo";
        m.StartGameLoadSpinner = Obj("StartGameLoadSpinner", ui);
        m.StartGameLoadSpinner.AddComponent<RectTransform>();
        m.StartGameLoadSpinner.AddComponent<LoadSpinner>();
        m.StartGameText = Obj("StartGameText", ui);
        m.StartGameText.AddComponent<Text>();
        m.StartGameText.AddComponent<LocalizedText>().key = "tap_to_play";
        // The game over popup, the continue prompt inside it and the continue overlay all start
        // inactive. The Retry, Continue and ContinueGame buttons inside them call retry, resume
        // and carryOn.
        m.gameOverPopup = Inactive("GameOverPopup", ui);
        Button("Retry", m.gameOverPopup.transform, retry);
        var title = Obj("GameOverTitle", m.gameOverPopup.transform);
        title.AddComponent<LocalizedTextMesh>().key = "game_over";
        var titleText = Obj("ScoreText", title.transform);
        titleText.AddComponent<TextMesh>();
        titleText.AddComponent<MeshRenderer>();
        m.continuePrompt = Inactive("ContinuePrompt", m.gameOverPopup.transform);
        // The cast makes countdown a typed ContinueButtonAnimator, so its button field and the
        // Fill call bind at compile time.
        var countdown = ((GameObject)m.continuePrompt).AddComponent<ContinueButtonAnimator>();
        countdown.button = Button("Continue", m.continuePrompt.transform, resume).gameObject;
        Fill(countdown);
        m.continueOverlay = Inactive("ContinueOverlay", ui);
        Button("ContinueGame", m.continueOverlay.transform, carryOn);
        var removeAds = Obj("RemoveAdsButton", ui);
        // The remove-ads object builds its Image and Button by hand, because its own RemoveAds
        // component supplies the click handler.
        var ads = removeAds.AddComponent<RemoveAds>();
        removeAds.AddComponent<Image>();
        removeAds.AddComponent<Button>().onClick.Add(ads.PurchaseRemoveAds);
        Button("RestorePurchases", ui, ads.RestoreTransactions);
        m.removeAdsButton = removeAds;
        // Fill runs after every field above is set, so it only creates what the manager still
        // lacks.
        Fill(manager);

        // GameModeManager sits at the scene root, outside the canvas. The skin menu, the level
        // menu with plain Show, and the animated widgets are added last.
        var mode = Obj("GameModeManager").AddComponent<GameModeManager>();
        mode.toggleGameModeButton = Button("GameMode", ui, mode.ToggleGameMode).gameObject;
        SkinMenu(ui);
        LevelMenu(ui, false);
        Animations(ui);
    }

    static void StagesPlayScene()
    {
        SkinsAndAssets();
        var ui = Canvas();
        // Canvas() comes before Ball because Ball's Fill parents its new objects under the canvas.
        // The ball starts at (0, -1.2, 1).
        var ball = Ball(new Vector3(0f, -1.2f, 1f), out StagePlayerController player);
        var rig = CameraRig(out var shaker, out var skybox);
        var cameraController = rig.AddComponent<StageCameraController>();
        cameraController.trackedObj = player;
        cameraController.shaker = shaker;
        cameraController.skybox = skybox;
        cameraController.bgColors = Colors;
        cameraController.bgExposures = new List<float> { 1f, 1.2f, 0.8f };
        Obj("FeverManager").AddComponent<FeverManager>();

        // In this mode the road's glass is a plain goal slab tagged LevelGoal, where PlayScene
        // uses numbered gates.
        var gate = Obj("Goal", null, true);
        gate.tag = "LevelGoal";
        gate.AddComponent<MeshRenderer>();
        gate.AddComponent<BoxCollider>().size = new Vector3(8f, 0.3f, 8f);
        var road = ChunkPrefab<StageSplineController>(out var sc, out var materials);
        // The chunk template's spline, materials, goal and coin are all wired before the manager
        // takes the chunk as splineChunk.
        road.sc = sc;
        road.mc = materials;
        road.glass = gate;
        road.coin = CoinPrefab();

        var manager = Obj("StageGameManager").AddComponent<StageGameManager>();
        manager.player = ball;
        manager.splineChunk = road.gameObject;
        // SkinMats and the currency display go under the canvas. The NextStage and Leaderboard
        // buttons are the extras this scene adds to PlayUi.
        manager.matController = SkinMats(ui.transform);
        manager.currencyDisplay = Obj("CurrencyDisplay", ui.transform).AddComponent<RectTransform>();
        manager.currencyDisplay.gameObject.AddComponent<Text>();
        manager.winPopup = Inactive("WinPopup", ui.transform);
        Button("NextStage", manager.winPopup.transform, manager.ContinueWin);
        Button("Leaderboard", ui.transform, manager.Leaderboard);
        PlayUi(ui.transform, manager, manager.StartGame, manager.Retry, manager.Continue, manager.ContinueGame);
    }

    static void PlayScene()
    {
        SkinsAndAssets();
        var ui = Canvas();
        var ball = Ball(new Vector3(0f, -1.2f, 1f), out PlayerController player);
        // The ring is a separate root object, and the player holds its RingAnimate.
        var ring = Obj("Ring");
        ring.AddComponent<SpriteRenderer>();
        player.ring = ring.AddComponent<RingAnimate>();
        player.ring.duration = 0.3f;
        player.ring.size = 2f;
        var rig = CameraRig(out var shaker, out var skybox);
        var cameraController = rig.AddComponent<CameraController>();
        cameraController.trackedObj = player;
        cameraController.shaker = shaker;
        cameraController.skybox = skybox;
        cameraController.bgColors = Colors;
        cameraController.bgExposures = new List<float> { 1f, 1.2f, 0.8f };
        cameraController.feverColor = new Color(1f, 0.5f, 0f);
        Obj("FeverManager").AddComponent<FeverManager>();

        var road = ChunkPrefab<SplineController>(out var sc, out var materials);
        road.sc = sc;
        road.mc = materials;
        // Two gate templates are made, one for the ground and one midair, each with its own number
        // text.
        road.glass = GatePrefab("Gate");
        road.glassMidair = GatePrefab("MidairGate");
        road.coin = CoinPrefab();

        var manager = Obj("GameManager").AddComponent<GameManager>();
        manager.player = ball;
        manager.splineChunk = road.gameObject;
        PlayUi(ui.transform, manager, manager.StartGame, manager.Retry, manager.Continue, manager.ContinueGame);
    }

    /// <summary>A road piece: a spline on layer "spline" with its surface, renderer and collider.</summary>
    static GameObject Road(string name, Transform parent, params Vector3[] at)
    {
        // A road with no parent is made as an asset. Roads inside the level layout are ordinary
        // children of the layout's asset root.
        var road = Obj(name, parent, parent == null);
        road.layer = LayerMask.NameToLayer("spline");
        var sc = road.AddComponent<SplineComputer>();
        road.AddComponent<ExtrudeMesh>().scale = new Vector2(3.9f, 0.3f);
        road.AddComponent<MeshRenderer>().sharedMaterial = Mat("Road", Color.white);
        road.AddComponent<MeshCollider>();
        // Points are given in world space, in order along the road.
        sc.SetPoints(at.Select(p => new SplinePoint(p)).ToArray(), SplineComputer.Space.World);
        return road;
    }

    /// <summary>The layout that stands in for every level prefab: four roads down with three gaps to skip, cubes, an obstacle beside the line on the second road, the first road's last quarter a timed piece, the goal and a racing opponent.</summary>
    static GameObject LevelLayout()
    {
        var level = Obj("Level", null, true);
        for (int i = 0; i < 4; i++)
        {
            // Road i starts at y = -2 - 10i, z = 40i and runs 40 along z (30 for road 0). It
            // passes a point 2 lower at z + 20 and ends end/10 lower. Road 1 is (0, -12, 40), (0,
            // -14, 60), (0, -16, 80), and road 2 starts 6 below that end, at y -22.
            float y = -2f - i * 10f, z = i * 40f, end = i == 0 ? 30f : 40f;
            Road("Road" + i, level.transform, new Vector3(0f, y, z), new Vector3(0f, y - 2f, z + 20f), new Vector3(0f, y - end / 10f, z + end));
        }
        // The timed piece spans from (0, -5, 30) to (0, -6, 40). Road 1 still starts 6 lower, at y
        // -12.
        Road("TimedPiece", level.transform, new Vector3(0f, -5f, 30f), new Vector3(0f, -6f, 40f)).AddComponent<TimedToggleSpline>();
        for (int i = 0; i < 32; i++)
        {
            // There are eight cubes per road, placed 4 apart from 8 to 36 past the road's start.
            // Each sits 0.8 above a line that falls one tenth of that distance. Cube 9, for
            // example, is on road 1 at z 52 and y -2 - 10 - 1.2 + 0.8 = -12.4.
            int road = i / 8;
            float z = road * 40f + 8f + (i % 8) * 4f;
            var coin = Obj("Cube" + i, level.transform);
            coin.tag = "Coin";
            coin.transform.position = new Vector3(0f, -2f - road * 10f - (z - road * 40f) / 10f + 0.8f, z);
            coin.AddComponent<MeshRenderer>();
            coin.AddComponent<SphereCollider>().isTrigger = true;
            coin.AddComponent<CoinSpin>();
        }
        var obstacle = Obj("Obstacle", level.transform);
        obstacle.tag = "Obstacle";
        // Road 1 is at y -14 at z 60, so the obstacle sits 0.5 above it and 1.2 to the side.
        obstacle.transform.position = new Vector3(1.2f, -13.5f, 60f);
        obstacle.AddComponent<MeshRenderer>();
        obstacle.AddComponent<BoxCollider>();
        obstacle.AddComponent<LevelObstacle>();
        var spinner = Obj("Spinner", level.transform);
        spinner.transform.position = new Vector3(6f, -4f, 20f);
        spinner.AddComponent<MeshRenderer>();
        spinner.AddComponent<Rotator>().rotate = true;
        var goal = Obj("Goal", level.transform);
        goal.tag = "LevelGoal";
        // Road 3 ends at (0, -36, 160), so the goal stands 2 before that end as an upright wall 10
        // wide, 6 high and 0.5 deep.
        goal.transform.position = new Vector3(0f, -35f, 158f);
        goal.AddComponent<MeshRenderer>();
        goal.AddComponent<BoxCollider>().size = new Vector3(10f, 6f, 0.5f);
        // The opponent follows its own spline, 30 to the side, from z 0 to 160, at followSpeed 12.
        var opponentRoad = Road("OpponentRoad", level.transform, new Vector3(30f, -2f, 0f), new Vector3(30f, -20f, 80f), new Vector3(30f, -36f, 160f));
        var opponent = Obj("Opponent", level.transform);
        var follower = opponent.AddComponent<SplineFollower>();
        follower.spline = opponentRoad.GetComponent<SplineComputer>();
        follower.followSpeed = 12f;
        return level;
    }

    static void LevelPlayScene()
    {
        SkinsAndAssets();
        var layout = LevelLayout();
        // Every level id maps to the same layout object under Levels/ plus the id. This line reads
        // LevelManager.instance, and the LevelManager is built with the boot objects before any
        // scene.
        foreach (var level in LevelManager.instance.GetAllLevels()) Resources.assets["Levels/" + level.id] = layout;
        var ui = Canvas();
        var ball = Ball(new Vector3(0f, -1.2f, 1f), out LevelsPlayerController player);
        var expansion = Obj("CoinExpansion", null, true);
        expansion.AddComponent<MeshRenderer>();
        player.coinExpansion = expansion;
        var ring = Obj("CollectRing");
        ring.AddComponent<SpriteRenderer>();
        player.collectRing = ring.AddComponent<LevelsRingAnimate>();
        player.collectRing.duration = 0.3f;
        player.collectRing.size = 2f;
        // Nothing in this builder assigns scoreText before this line. Ball's Fill, which runs
        // earlier, creates the controller's empty fields.
        player.scoreText.AddComponent<Text>();
        var rig = CameraRig(out var shaker, out var skybox);
        var cameraController = rig.AddComponent<LevelsCameraController>();
        cameraController.trackedObj = player;
        cameraController.shaker = shaker;
        cameraController.skybox = skybox;
        cameraController.bgColors = Colors;
        cameraController.bgExposures = new List<float> { 1f, 1.2f, 0.8f };

        var manager = Obj("LevelsGameManager").AddComponent<LevelsGameManager>();
        manager.player = ball;
        // The manager takes the CameraFloater under this rig, which is one of the floaters whose
        // roll Report prints.
        manager.floater = rig.GetComponentInChildren<CameraFloater>();
        manager.matController = SkinMats(ui.transform);
        manager.tutorial = Obj("Tutorial", ui.transform);
        Button("Play", manager.tutorial.transform, manager.StartGame);
        manager.gameOverPopup = Inactive("GameOverPopup", ui.transform);
        Button("Retry", manager.gameOverPopup.transform, manager.Retry);
        manager.winPopup = Inactive("WinPopup", ui.transform);
        manager.winPopup.AddComponent<RectTransform>();
        manager.winPopup.AddComponent<LevelsWinAnimator>();
        Button("Continue", manager.winPopup.transform, manager.Continue);
        // Fill runs after the explicit wiring, and the level menu is then added with
        // ShowCurrentLevel on its Levels button.
        Fill(manager);
        LevelMenu(ui.transform, true);
    }

    static void Demos()
    {
        // This scene has no canvas and no shared assets, only the demo scripts and the cubes they
        // drive.
        var cubeA = Obj("CubeA");
        var cubeB = Obj("CubeB");
        var basics = Obj("Basics").AddComponent<Basics>();
        basics.cubeA = cubeA.transform;
        basics.cubeB = cubeB.transform;
        var target = Obj("SequenceCube");
        Obj("Sequences").AddComponent<Sequences>().target = target.transform;
        Obj("HapticDemo").AddComponent<iOSHapticFeedbackExample>();
    }
}
