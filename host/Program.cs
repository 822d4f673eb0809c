// The start: plays the engine's part. Builds the boot objects, loads a scene, runs the frames with the player's input, prints the closing state.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]

public static class Program
{
    /// <summary>
    /// Every step is followed by its argument. A first leftover argument that is not one of these
    /// names is taken as a scene name, and the list is printed when a step is unknown.
    /// </summary>
    static readonly string[] Steps = { "tap", "steer", "hold", "wait", "drag", "show" };

    public static int Main(string[] args)
    {
        // Both the default thread culture and this thread's culture are set to invariant, so
        // float.Parse of "1.5" and every printed number use a dot on any machine.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        var rest = new List<string>();
        // Each option consumes the value after it through ++i; anything else, scene or step, is
        // kept in order in rest. For example, "--seed 3 PlayScene tap Play" leaves rest as
        // PlayScene, tap, Play.
        for (int i = 0; i < args.Length; i++)
        {
            switch (args[i])
            {
                case "--data": Application.persistentDataPath = args[++i]; break;
                case "--language": Application.systemLanguage = Enum.Parse<SystemLanguage>(args[++i], true); break;
                case "--device": SystemInfo.deviceModel = args[++i]; break;
                case "--seed": UnityEngine.Random.rng = new System.Random(int.Parse(args[++i])); break;
                case "--screen":
                    // The value is WIDTHxHEIGHT: "1080x1920" sets width 1080 and height 1920.
                    var wh = args[++i].Split('x');
                    Screen.width = int.Parse(wh[0]); Screen.height = int.Parse(wh[1]);
                    break;
                default: rest.Add(args[i]); break;
            }
        }
        // Scene builders are registered and the boot objects built before any scene loads.
        // LevelPlayScene reads LevelManager.instance, and the LevelManager is one of the boot
        // objects.
        Scenes.Register();
        EngineLoop.Build(Boot);
        int at = 0;
        // A scene is loaded only when the first leftover argument is not a step name. An unknown
        // scene name ends the run with exit code 2 before any frame runs.
        if (rest.Count > 0 && !Steps.Contains(rest[0]))
        {
            if (!EngineLoop.sceneBuilders.ContainsKey(rest[0]))
            {
                Console.Error.WriteLine("unknown scene " + rest[0] + "; scenes: " + string.Join(", ", EngineLoop.sceneBuilders.Keys));
                return 2;
            }
            SceneManager.LoadScene(rest[0]);
            EngineLoop.LoadNow();
            at = 1;
        }
        // One frame always runs, with no input, before the first step.
        Frames(1);
        while (at < rest.Count)
        {
            string step = rest[at++];
            // Every step needs at least one argument. Hold also reads a second one, its seconds,
            // from the next position.
            string arg = at < rest.Count ? rest[at++] : throw new ArgumentException("step " + step + " needs an argument");
            switch (step)
            {
                case "wait": Seconds(float.Parse(arg), null); break;
                case "tap": Tap(arg); break;
                case "hold":
                    string side = arg;
                    float t = float.Parse(rest[at++]);
                    // "left" presses at x 0 and any other word presses at the screen's last
                    // column, width - 1. The press is renewed on every frame of the interval.
                    Seconds(t, () => Press(side == "left" ? 0f : Screen.width - 1f));
                    break;
                case "steer": Seconds(float.Parse(arg), Autopilot.Steer); break;
                case "drag": Drag(int.Parse(arg)); break;
                case "show": Show(arg); break;
                // An unknown step returns 2 at once. The earlier steps have already run, but
                // PlayerPrefs are not saved and no report is printed.
                default: Console.Error.WriteLine("unknown step " + step + "; steps: " + string.Join(", ", Steps)); return 2;
            }
        }
        PlayerPrefs.Save();
        Report();
        return 0;
    }

    /// <summary>The objects a boot scene holds, kept across scene loads, in the order their Start calls need.</summary>
    internal static void Boot()
    {
        var boot = new GameObject("Boot");
        UnityEngine.Object.DontDestroyOnLoad(boot);
        GameObject Child(string name) { var g = new GameObject(name); g.transform.parent = boot.transform; return g; }
        Child("ABTestManager").AddComponent<ABTestManager>();
        Child("LocalizationManager").AddComponent<LocalizationManager>();
        Child("LevelManager").AddComponent<LevelManager>();
        var challenges = Child("ChallengeManager").AddComponent<ChallengeManager>();
        challenges.nullMaterial = Resources.Load<Material>("Materials/Null");
        challenges.defaultBall = Resources.Load<Material>("Balls/default_ball");
        challenges.defaultRoad = Resources.Load<Material>("Roads/default_road");
        challenges.defaultGlass = Resources.Load<Material>("Glass/default_glass");
        Child("Purchaser").AddComponent<Purchaser>();
        Child("HapticManager").AddComponent<HapticManager>();
    }

    internal static void Frames(int n)
    {
        for (int i = 0; i < n; i++) EngineLoop.Frame();
    }

    /// <summary>
    /// Runs seconds × 60 frames, rounded, so 1.5 s gives 90 frames and 0.25 s gives 15. Before each
    /// frame the press is cleared and input may set it again, so a press lasts one frame unless it
    /// is renewed. The press is cleared once more at the end so it does not carry into the next
    /// step.
    /// </summary>
    static void Seconds(float seconds, Action input)
    {
        int frames = (int)Math.Round(seconds * 60);
        for (int i = 0; i < frames; i++)
        {
            Input.mouseDown = false;
            input?.Invoke();
            EngineLoop.Frame();
        }
        Input.mouseDown = false;
    }

    internal static void Press(float x)
    {
        Input.mouseDown = true;
        Input.mousePosition = new Vector3(x, Screen.height / 2f, 0f);
    }

    /// <summary>Presses the active button of that name (its onClick), else the OnGUI button of that text.</summary>
    static void Tap(string name)
    {
        // Takes the first live, active, non-asset object of that name that has a Button, so
        // templates and hidden copies are never pressed.
        var button = EngineLoop.allObjects.Where(g => !g.destroyed && g.name == name && g.activeInHierarchy && !g.IsAsset)
            .Select(g => g.GetComponent<Button>()).FirstOrDefault(b => b != null);
        if (button != null)
        {
            // As the engine does, a handler that throws is logged and the frames go on.
            if (button.interactable) foreach (var a in button.onClick.ToList()) try { a(); } catch (Exception e) { Debug.LogError(e); }
            else Console.WriteLine("host: button " + name + " is not interactable");
        }
        else if (GUI.shown.Contains(name)) GUI.tapped = name;
        else Console.WriteLine("host: no button " + name);
        // One frame follows every tap, whether or not anything was found, before the next step
        // runs.
        Frames(1);
    }

    /// <summary>Moves the open carousel's content by that many items, as a finger would, then lets it settle.</summary>
    static void Drag(int items)
    {
        // The carousel is the first active HorizontalLayoutGroup that has at least one active
        // child, as counted by childCount below.
        var content = EngineLoop.allObjects.Where(g => !g.destroyed && g.activeInHierarchy && !g.IsAsset)
            .Select(g => g.GetComponent<HorizontalLayoutGroup>()).FirstOrDefault(h => h != null && h.transform.childCount() > 0);
        if (content == null) { Console.WriteLine("host: no open carousel"); return; }
        var rt = (RectTransform)content.transform;
        // A positive count lowers x by items × Spacing, so 2 lowers it by twice the spacing; a
        // negative count raises it.
        rt.anchoredPosition = new Vector2(rt.anchoredPosition.x - items * HorizontalLayoutGroup.Spacing, rt.anchoredPosition.y);
        // Runs 30 frames, which is half a second at the 60 frames per second that Seconds uses.
        Frames(30);
    }

    /// <summary>Prints the text (and a text mesh's font and material) of the object of that name (an active one first), else whether it is active, where it is, its scale, rotation and image.</summary>
    static void Show(string name)
    {
        // OrderBy is stable, so among objects with the same name the first active one wins, then
        // the first inactive one. An inactive object that has a Text still falls through to the
        // last branch and prints as inactive.
        var go = EngineLoop.allObjects.Where(g => !g.destroyed && !g.IsAsset && g.name == name).OrderBy(g => g.activeInHierarchy ? 0 : 1).FirstOrDefault();
        if (go == null) Console.WriteLine(name + ": (none)");
        else if (go.activeInHierarchy && go.GetComponent<Text>() is Text text) Console.WriteLine(name + ": " + text.text);
        else if (go.activeInHierarchy && go.GetComponent<TextMesh>() is TextMesh mesh) Console.WriteLine(name + ": " + mesh.text + " (font " + mesh.font?.name + ", material " + go.GetComponent<MeshRenderer>().sharedMaterial?.name + ")");
        else Console.WriteLine(name + ": " + (go.activeInHierarchy ? "active" : "inactive") + " at " + go.transform.position + " scale " + go.transform.localScale
            + " rotation " + go.transform.rotation.eulerAngles + (go.GetComponent<Image>()?.sprite is Sprite sprite ? " sprite " + sprite.name : ""));
    }

    /// <summary>
    /// Counts only children whose own activeSelf is set, so a layout group whose children are all
    /// hidden is not taken for the open carousel.
    /// </summary>
    static int childCount(this Transform t) => t.children.Count(c => c.gameObject.activeSelf);

    /// <summary>
    /// Prints the closing state in a fixed order. The score lines come from Scenes.ReportScore, and
    /// one camera roll line is printed for each live CameraFloater, to one decimal.
    /// </summary>
    static void Report()
    {
        Console.WriteLine("== state");
        Console.WriteLine("scene: " + SceneManager.GetActiveScene().name);
        Scenes.ReportScore();
        foreach (var floater in EngineLoop.allObjects.Where(g => !g.destroyed).Select(g => g.GetComponent<CameraFloater>()).Where(f => f != null))
            Console.WriteLine("camera roll: " + floater.transform.localRotation.eulerAngles.z.ToString("F1"));
        Console.WriteLine("stage: " + DataManager.GetStage());
        Console.WriteLine("games played: " + DataManager.GetGamesPlayed());
        Console.WriteLine("levels completed: " + LevelManager.instance.GetNumberCompleted() + "/" + LevelManager.instance.GetAllLevels().Count);
        Console.WriteLine("currency: " + DataManager.GetCurrency());
        Console.WriteLine("unlocked skins: " + ChallengeManager.GetBallUnlockables().Concat(ChallengeManager.GetRoadUnlockables()).Concat(ChallengeManager.GetGlassUnlockables()).Count(u => u.isUnlocked));
        Console.WriteLine("selected: " + ChallengeManager.SelectedBall + ", " + ChallengeManager.SelectedRoad + ", " + ChallengeManager.SelectedGlass);
    }
}
