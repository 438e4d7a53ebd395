/*
 * Builds a scene of plain objects wired into the public fields of GameController, InputManager and
 * RobotController, then drives it one text line per frame. The constructor creates every object
 * those fields point at, sets an empty first input frame and calls Start on each script. Frame
 * turns a line into held buttons and axis values and hands them to Input. It then fixes the frame
 * time, moves the robot's body, calls Update on each script and returns Show's one-line summary.
 * Main repeats this for each line of standard input until input ends or quit is set.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using TMPro;
using UnityEngine;

/// <summary>
/// Does the engine's part: builds the scene that the scripts' public fields are wired to, calls each
/// script's Start once and Update every frame, and tells what the screen shows
/// </summary>
public class Scene
{
    public GameController game;
    public GameObject robot;
    public GameObject camera;
    /// <summary>
    /// Set only by the Application.quitting handler. Main stops reading once it is true, and the
    /// tests read it to check for a quit.
    /// </summary>
    public bool quit;
    /// <summary>
    /// Start and Update run in this array's order: InputManager, then GameController, then
    /// RobotController.
    /// </summary>
    private readonly MonoBehaviour[] scripts;

    public Scene()
    {
        game = new GameObject().AddComponent<GameController>();
        game.startScreen = new GameObject();
        game.endScreen = new GameObject();
        game.gameOverlay = new GameObject();
        game.accuracyObject = new GameObject();
        game.timerObject = new GameObject();
        game.accuracyText = new TextMeshProUGUI();
        game.timerText = new TextMeshProUGUI();
        game.correct = new TextMeshProUGUI();
        game.incorrect = new TextMeshProUGUI();
        game.averageTime = new TextMeshProUGUI();
        game.ground = WithMaterial(new GameObject(), "Ground");
        // Nine goals per row: indexes 1, 4 and 7 are tagged Cube and get Wood, the other six are
        // tagged Cone and get PVC. In the bottom row every goal is Hybrid, so all of them get
        // Wood.
        game.topRow = Row(i => i % 3 == 1 ? "Cube" : "Cone");
        game.middleRow = Row(i => i % 3 == 1 ? "Cube" : "Cone");
        game.bottomRow = Row(i => "Hybrid");

        InputManager input = new GameObject().AddComponent<InputManager>();
        input.controller = game;

        robot = new GameObject();
        robot.AddComponent<Rigidbody>();
        RobotController driver = robot.AddComponent<RobotController>();
        // The same object becomes both the driver's camera and this scene's camera field, so Show
        // and the tests read the position the driver sets.
        driver.camera = camera = new GameObject();
        camera.transform.rotation = new Quaternion(0.26f, 0, 0, 0.97f);

        scripts = new MonoBehaviour[] { input, game, driver };
        // Application.quitting is static, so each Scene built in the process adds its own handler,
        // and one quit sets quit on every scene still subscribed.
        Application.quitting += () => quit = true;
        // Input is static and may still hold an earlier scene's buttons. Setting an empty frame
        // before Start means the next SetFrame records nothing as held last frame, so the first
        // line's buttons count as newly pressed.
        Input.SetFrame(new string[0], new Dictionary<string, float>());
        Call("Start");
    }

    private static GameObject WithMaterial(GameObject gameObject, string material)
    {
        // Assigning through material sets the shared material, so sharedMaterial reads back this
        // same named material until something reads material and makes a copy.
        gameObject.AddComponent<Renderer>().material = (Material)Resources.Load(material);
        return gameObject;
    }

    private static GameObject[] Row(Func<int, string> tag) =>
        Enumerable.Range(0, 9).Select(i => WithMaterial(new GameObject { tag = tag(i) }, tag(i) == "Cone" ? "PVC" : "Wood")).ToArray();

    /// <summary>
    /// The engine calls the scripts' own private Start and Update by name
    /// </summary>
    private void Call(string method)
    {
        // Each method is looked up as a non-public instance method, so Start and Update must be
        // declared that way on every script in the array.
        foreach (MonoBehaviour script in scripts)
            script.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(script, null);
    }

    /// <summary>
    /// Runs one frame: the words of the line are the buttons held and NAME=value for the axes;
    /// "wait SECONDS" lets that much time pass first
    /// </summary>
    public string Frame(string line)
    {
        List<string> buttons = new List<string>();
        Dictionary<string, float> axes = new Dictionary<string, float>();
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < words.Length; i++)
        {
            // A word with exactly one '=' is an axis, so "DPAD_X=-1" sets DPAD_X to -1. A word
            // with no '=' or with more than one is taken as a button.
            string[] axis = words[i].Split('=');
            // "wait" uses the next word as seconds and really sleeps, so "wait 1.5" costs 1.5 s of
            // wall time. The rest of the line still counts, and a line of only "wait 1.5" runs a
            // frame with nothing held.
            if (words[i] == "wait")
                Thread.Sleep(TimeSpan.FromSeconds(double.Parse(words[++i], CultureInfo.InvariantCulture)));
            else if (axis.Length == 2)
                axes[axis[0]] = float.Parse(axis[1], CultureInfo.InvariantCulture);
            else
                buttons.Add(words[i]);
        }
        // Input compares this frame with the last one, so "Square" followed by "" reads as a press
        // of Square on the first frame and its release on the second.
        Input.SetFrame(buttons, axes);
        // Every frame is a fixed 1/60 s, whether or not the line waited.
        Time.deltaTime = 1 / 60f;
        // The body moves by the velocity set during the previous frame's Update, before this
        // frame's scripts run.
        robot.GetComponent<Rigidbody>().Step();
        Call("Update");
        return Show();
    }

    /// <summary>
    /// Row and column of each goal lit red
    /// </summary>
    public List<(int row, int column)> Lit()
    {
        List<(int, int)> lit = new List<(int, int)>();
        for (int row = 0; row < 3; row++)
            for (int column = 0; column < 9; column++)
            {
                // sharedMaterial is read because the material getter would give the renderer its
                // own copy. The goals are read as a 3 by 9 grid.
                Color color = game.goals[row, column].GetComponent<Renderer>().sharedMaterial.color;
                // Only pure red counts: r above zero with g and b both zero. The default white (1,
                // 1, 1) never counts as lit.
                if (color.r > 0 && color.g == 0 && color.b == 0) lit.Add((row, column));
            }
        return lit;
    }

    public string Ground() => game.ground.GetComponent<Renderer>().sharedMaterial.name;

    public string Show()
    {
        // The state comes first, then each visible piece, all joined by " | ".
        List<string> shown = new List<string> { game.GetState().ToString() };
        if (game.startScreen.activeSelf) shown.Add("start screen");
        if (game.gameOverlay.activeSelf)
        {
            shown.Add("overlay");
            shown.AddRange(Lit().Select(goal => $"goal {goal.row},{goal.column}"));
            // The timer text is only listed while its object is active, so an untimed round shows
            // no timer.
            if (game.timerObject.activeSelf) shown.Add(game.timerText.text);
        }
        shown.Add("ground " + Ground());
        if (game.endScreen.activeSelf)
        {
            shown.Add("end screen");
            shown.AddRange(new[] { game.correct.text, game.incorrect.text, game.averageTime.text });
            if (game.accuracyObject.activeSelf) shown.Add(game.accuracyText.text);
        }
        shown.Add("robot " + Position(robot) + " camera " + Position(camera));
        return string.Join(" | ", shown);
    }

    /// <summary>
    /// Up to two decimals with a dot separator, so 2.5 prints "2.5" and 3 prints "3".
    /// </summary>
    private static string Position(GameObject gameObject) =>
        string.Format(CultureInfo.InvariantCulture, "({0:0.##}, {1:0.##}, {2:0.##})",
            gameObject.transform.position.x, gameObject.transform.position.y, gameObject.transform.position.z);

    public static void Main()
    {
        Scene scene = new Scene();
        string line;
        // quit is checked before each read, so the line that causes the quit is the last one
        // processed.
        while (!scene.quit && (line = Console.ReadLine()) != null)
            Console.WriteLine(scene.Frame(line));
    }
}
