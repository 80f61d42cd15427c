// The start: does the host's part. It registers the two scenes, built in code with the real
// classes of src/ and the values a Unity scene would hold (blank placeholder pictures, named
// placeholder clips), loads the title scene and feeds it typed commands.
using System;
using System.Globalization;
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Play
{
    /// <summary>
    /// Boot has to run first, because Run only works on a loaded scene; the loop ends when input
    /// runs out or a frame sets Player.Quit.
    /// </summary>
    static void Main()
    {
        Boot();
        string line;
        while (!Player.Quit && (line = Console.ReadLine()) != null) Run(line);
    }

    /// <summary>
    /// LoadScene looks the name up in Player.Scenes and calls its builder at once, so the builders
    /// are registered first; resetting Quit lets a later Boot start a new game after a quit.
    /// </summary>
    public static void Boot()
    {
        Player.Scenes["EnterScene"] = BuildEnterScene;
        Player.Scenes["GameScene"] = BuildGameScene;
        Player.Quit = false;
        SceneManager.LoadScene("EnterScene");
    }

    /// <summary>Runs one typed command, then at least one frame.</summary>
    public static void Run(string line)
    {
        // An empty line gives no words and falls to default; every command, known or not, still
        // runs at least one frame below.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var frames = 1;
        switch (words.FirstOrDefault())
        {
            case "click" when words.Length == 2:
                // Named prints its own message for a missing name, so only a found object that
                // refuses pointer events is reported here.
                if (Named(words[1]) is GameObject clicked && !Player.Click(clicked))
                    Console.WriteLine(words[1] + " takes no pointer events");
                break;
            case "drag" when words.Length == 3:
                if (Named(words[1]) is GameObject dragged && Named(words[2]) is GameObject target && !Player.Drag(dragged, target))
                    Console.WriteLine(words[1] + " takes no pointer events");
                break;
            case "key" when words.Length == 2:
                // The key is only queued: scripts see it in the next frame's Update, and that
                // frame clears it.
                if (Enum.TryParse(words[1], out KeyCode key)) Player.Press(key);
                else Console.WriteLine("unknown key: " + words[1]);
                break;
            case "wait" when words.Length == 2 && double.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds):
                // At 50 frames a second, "wait 0.5" gives 25 frames and "wait 10" gives 500; 0.005
                // rounds to 0 and Max still runs one. A number that does not parse fails the when
                // clause and lands in default.
                frames = Math.Max(1, (int)Math.Round(seconds * Player.FramesPerSecond));
                break;
            case "look" when words.Length == 1:
                foreach (var o in Player.Visible())
                    Console.WriteLine(o.name + (o.GetComponent<Text>() is Text text ? " " + text.text : ""));
                break;
            default:
                Console.WriteLine("unknown command: " + line + " (click NAME, drag NAME TARGET, key KEYCODE, wait SECONDS, look)");
                break;
        }
        // Stops as soon as a frame sets Quit, so nothing runs after the game quits.
        for (var i = 0; i < frames && !Player.Quit; i++) Player.Frame();
    }

    static GameObject Named(string name)
    {
        var found = Player.Find(name);
        if (found == null) Console.WriteLine("no object named " + name);
        return found;
    }

    /// <summary>
    /// The position is set after SetParent, so x and y are relative to the parent; a null parent
    /// makes a root object.
    /// </summary>
    static GameObject Make(string name, Transform parent, float x = 0, float y = 0)
    {
        var o = new GameObject(name);
        o.transform.SetParent(parent);
        o.transform.localPosition = new Vector3(x, y, 0);
        return o;
    }

    /// <summary>
    /// LoadScene calls this directly, and Start only runs at the beginning of a later Frame, so
    /// these fields are set before the manager starts; the inactive MainView keeps StartButton
    /// hidden and out of pointer events.
    /// </summary>
    static void BuildEnterScene()
    {
        var manager = Make("EnterManager", null).AddComponent<ClientEnterManager>();
        manager.BackGround = Make("BackGround", null).AddComponent<Image>();
        manager.BackGround.color = new Color(0, 0, 0, 1);
        manager.MainView = Make("MainView", null);
        manager.MainView.SetActive(false);
        manager.StartButton = Make("StartButton", manager.MainView.transform).AddComponent<Button>();
    }

    // Each object's Tag, read from MakeScene's events: 0 picks up, 3 opens a poster, 1 is touched.
    static readonly int[] PickUp = { 3, 5, 7, 13, 15, 17, 19, 21, 23, 26 };
    /// <summary>
    /// An entry's index here becomes its PosterIndex: Object9 is 0, Object12 is 1, Object20 is 2.
    /// </summary>
    static readonly int[] Posters = { 9, 12, 20 };

    static GameObject Panel(string name, Transform canvas)
    {
        var o = Make(name, canvas);
        o.AddComponent<Image>();
        o.AddComponent<CanvasGroup>();
        return o;
    }

    static void BuildGameScene()
    {
        var camera = Make("Main Camera", null);
        camera.AddComponent<Camera>();
        // The canvas is centred on the screen at (960, 540), so its children's local positions are
        // offsets from the centre.
        var canvas = Make("Canvas", null, Screen.width / 2, Screen.height / 2);
        ((RectTransform)canvas.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
        var manager = Make("GameManager", null);
        var game = manager.AddComponent<MainGame>();
        manager.AddComponent<AudioSource>();
        game.RoomNum = 3;
        game.InitRoom = 1;
        game.Capacity = 5;
        game.GridSize = 100;
        game.tarID = 0;
        game.tarID_1 = 13;
        game.tarID_2 = 23;
        game.tarID_3 = 26;
        game.CameraObj = camera;
        game.CanvasObj = canvas;
        game.ClipList = Enumerable.Range(0, 16).Select(i => new AudioClip { name = "Clip" + i }).ToList();
        game.ObjectList = Enumerable.Range(0, 38).Select(i =>
        {
            var o = Panel("Object" + i, canvas.transform);
            // Eight to a row, 220 apart, from (-770, 400): Object9 lands at (-550, 180) and
            // Object37 at (330, -480).
            o.transform.localPosition = new Vector3(-770 + i % 8 * 220, 400 - i / 8 * 220, 0);
            ((RectTransform)o.transform).sizeDelta = new Vector2(200, 200);
            var story = o.AddComponent<StoryObject>();
            story.Tag = i == 1 ? -1 : PickUp.Contains(i) ? 0 : Posters.Contains(i) ? 3 : 1;
            // IndexOf gives -1 for a non-poster, which Max turns into 0.
            story.PosterIndex = Math.Max(0, Array.IndexOf(Posters, i));
            return o;
        }).ToList();
        game.PosterList = Enumerable.Range(0, 3).Select(i => Panel("Poster" + i, canvas.transform)).ToList();
        game.PosterHoldPanel = Panel("PosterHoldPanel", canvas.transform);
        game.PosterHoldPanel.AddComponent<PosterHolder>();
        game.FButton = Make("FButton", canvas.transform, 860, 0);
        game.FButton.AddComponent<Image>();
        game.FButton.AddComponent<SwitchButton>().dir = 1;
        game.BButton = Make("BButton", canvas.transform, -860, 0);
        game.BButton.AddComponent<Image>();
        game.BButton.AddComponent<SwitchButton>().dir = -1;
        game.HeartLabel = Make("HeartLabel", canvas.transform, 860, 500);
        game.HeartLabel.AddComponent<Text>();
        game.EndBackGround = Panel("EndBackGround", canvas.transform);
        game.EndWord = Make("EndWord", canvas.transform);
        game.EndWord.AddComponent<Text>();
        game.EndWord.AddComponent<CanvasGroup>();
        game.ExitButton = Make("ExitButton", canvas.transform, 0, -300);
        game.ExitButton.AddComponent<CanvasGroup>();
        // The LeaveButton gets the GameManager object, which also holds the AudioSource.
        game.ExitButton.AddComponent<LeaveButton>().Manager = manager;
    }
}
