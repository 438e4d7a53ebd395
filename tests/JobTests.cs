/*
 * Plays whole rounds through Scene, feeding lines of buttons and pad axes as a player would. Each
 * test checks the resulting state, screens, lit goals, ground material, end figures or robot
 * motion. Code spells a goal as three pad strokes: one for its group of three columns, one for the
 * column within that group and one for its row. Push turns each stroke into a D-pad axis line.
 * Type sends each stroke followed by an empty frame that puts the pad back at rest, and Round
 * starts a scene and picks a mode by pressing and releasing a button. Several tests sleep in real
 * time through "wait".
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine's input and time are static, so the tests of this one class run one at a time.
public class JobTests
{
    /// <summary>
    /// Indexed by column / 3 for the first stroke and column % 3 for the second: 0 is L, 1 is U or
    /// D, 2 is R. Row gives the third stroke: row 0 is U, row 1 is L or R, row 2 is D.
    /// </summary>
    private static readonly string[] GridOrColumn = { "L", "UD", "R" };
    private static readonly string[] Row = { "U", "LR", "D" };
    private static readonly Dictionary<char, string> Push = new Dictionary<char, string>
    {
        ['L'] = "DPAD_X=-1", ['R'] = "DPAD_X=1", ['U'] = "DPAD_Y=1", ['D'] = "DPAD_Y=-1"
    };

    /// <summary>
    /// The three strokes that name a goal; n picks between the two letters that name the same thing
    /// </summary>
    private static string Code((int row, int column) goal, int n = 0)
    {
        string Letter(string letters) => letters[n % letters.Length].ToString();
        // For goal (1, 5): 5 / 3 = 1 gives U, 5 % 3 = 2 gives R and row 1 gives L, so the code is
        // "URL". With n = 1 the same goal gives "DRR".
        return Letter(GridOrColumn[goal.column / 3]) + Letter(GridOrColumn[goal.column % 3]) + Letter(Row[goal.row]);
    }

    /// <summary>
    /// Same column, next row, wrapping from 2 to 0. With n = 0 the three row letters U, L and D all
    /// differ, so this is always a wrong code for the goal.
    /// </summary>
    private static string Other((int row, int column) goal) => Code(((goal.row + 1) % 3, goal.column));

    private static void Type(Scene scene, string code)
    {
        foreach (char stroke in code)
        {
            scene.Frame(Push[stroke]);
            scene.Frame("");
        }
    }

    /// <summary>
    /// The mode is pressed and then released, because the round starts on the release.
    /// </summary>
    private static Scene Round(string button)
    {
        Scene scene = new Scene();
        scene.Frame(button);
        scene.Frame("");
        return scene;
    }

    /// <summary>
    /// Fails unless exactly one goal is lit.
    /// </summary>
    private static (int row, int column) Lit(Scene scene) => Assert.Single(scene.Lit());

    private static string[] End(Scene scene)
    {
        scene.Frame("Options");
        scene.Frame("");
        Assert.Equal(GameController.STATE.End, scene.game.GetState());
        Assert.True(scene.game.endScreen.activeSelf);
        return new[] { scene.game.correct.text, scene.game.incorrect.text, scene.game.averageTime.text };
    }

    /// <summary>
    /// Takes the third space-separated word of the average time text and parses it with the current
    /// culture.
    /// </summary>
    private static double Seconds(string averageTime) => double.Parse(averageTime.Split(' ')[2]);

    [Theory]
    [InlineData("Square", false)]
    [InlineData("Circle", true)]
    public void AModeIsPickedOnRelease(string button, bool timed)
    {
        Scene scene = new Scene();
        scene.Frame(button);
        Assert.Equal(GameController.STATE.Start, scene.game.GetState());
        scene.Frame("");
        Assert.Equal(GameController.STATE.Running, scene.game.GetState());
        Assert.False(scene.game.startScreen.activeSelf);
        Assert.True(scene.game.gameOverlay.activeSelf);
        Assert.Equal(timed, scene.game.timerObject.activeSelf);
        scene.Frame("wait 1.5");
        // After 1.5 s of a thirty-second round 28.5 s are left, and the text is expected to show
        // 28.
        Assert.Equal(timed ? "Time Remaining 28" : "", scene.game.timerText.text);
    }

    [Fact]
    public void ARoundLightsOneGoalRed()
    {
        Scene scene = new Scene();
        scene.Frame("");
        Assert.Empty(scene.Lit());
        scene.Frame("Square");
        scene.Frame("");
        Assert.Single(scene.Lit());
    }

    [Fact]
    public void AGoalCodeHitsOrMisses()
    {
        Scene scene;
        // Starts new rounds until the lit goal is tagged Cone, so its PVC material can be checked
        // afterwards.
        do scene = Round("Square");
        while (!scene.game.goals[Lit(scene).row, Lit(scene).column].CompareTag("Cone"));
        var goal = Lit(scene);
        Type(scene, Other(goal));
        Assert.Equal("Red", scene.Ground());
        Assert.Equal(goal, Lit(scene));
        Type(scene, Code(goal));
        Assert.Equal("Green", scene.Ground());
        // If the same goal is lit again it is red, so its material is only checked when a
        // different goal has been lit.
        if (Lit(scene) != goal)
            Assert.Equal("PVC", scene.game.goals[goal.row, goal.column].GetComponent<Renderer>().sharedMaterial.name);
        Assert.Equal(new[] { "Correct: 1", "Incorrect: 1" }, End(scene).Take(2));
    }

    [Fact]
    public void CircleDropsAPartTypedCode()
    {
        Scene scene = Round("Square");
        var goal = Lit(scene);
        // Moving the column by 3 always changes its group, so this one stroke starts a code for a
        // different goal. Circle is expected to clear that stroke, so the full code that follows
        // still hits.
        Type(scene, Code((goal.row, (goal.column + 3) % 9)).Substring(0, 1));
        scene.Frame("Circle");
        scene.Frame("");
        Type(scene, Code(goal));
        Assert.Equal("Green", scene.Ground());
    }

    [Fact]
    public void OptionsEndsTheRoundWithItsFigures()
    {
        Scene scene = Round("Square");
        // The half-second wait before typing sets the range of 0.5 to 1.5 s expected for the
        // average time.
        scene.Frame("wait 0.5");
        Type(scene, Code(Lit(scene)));
        string[] figures = End(scene);
        Assert.Equal(new[] { "Correct: 1", "Incorrect: 0" }, figures.Take(2));
        Assert.InRange(Seconds(figures[2]), 0.5, 1.5);
        Assert.False(scene.game.gameOverlay.activeSelf);
        Assert.False(scene.game.accuracyObject.activeSelf);
    }

    [Fact]
    public void ATimedRoundEndsAfterThirtySecondsWithItsAccuracyTruncated()
    {
        Scene scene = Round("Circle");
        Type(scene, Other(Lit(scene)));
        Type(scene, Code(Lit(scene)));
        // One miss and two hits make 2/3 = 66.666…. Expecting 66.66 rather than 66.67 checks that
        // the figure is truncated, and the interpolation uses the current culture's decimal
        // separator.
        Type(scene, Code(Lit(scene)));
        // 29 s in, the round is still running. The next second takes it to 30 and it ends.
        scene.Frame("wait 29");
        Assert.Equal(GameController.STATE.Running, scene.game.GetState());
        scene.Frame("wait 1");
        Assert.Equal(GameController.STATE.End, scene.game.GetState());
        Assert.True(scene.game.accuracyObject.activeSelf);
        Assert.Equal($"Accuracy: {66.66}%", scene.game.accuracyText.text);
    }

    [Fact]
    public void TriangleRestartsWithTheFiguresCleared()
    {
        Scene scene = Round("Square");
        // A miss followed by a stray stroke that must not carry over into the next round.
        Type(scene, Other(Lit(scene)) + "L");
        End(scene);
        scene.Frame("Triangle");
        // Triangle ends the round on its press, without a release frame.
        Assert.Equal(GameController.STATE.Start, scene.game.GetState());
        Assert.True(scene.game.startScreen.activeSelf);
        Assert.False(scene.game.endScreen.activeSelf);
        Assert.Empty(scene.Lit());
        scene.Frame("wait 1");
        scene.Frame("Square");
        scene.Frame("");
        Type(scene, Code(Lit(scene)));
        string[] figures = End(scene);
        Assert.Equal(new[] { "Correct: 1", "Incorrect: 0" }, figures.Take(2));
        // The expected range of 0 to 0.9 s shows that the second round's average leaves out the
        // time spent in the first round and the one-second wait.
        Assert.InRange(Seconds(figures[2]), 0, 0.9);
    }

    [Theory]
    [InlineData("Share")]
    [InlineData("Escape")]
    public void ShareOrEscapeQuits(string button)
    {
        Scene scene = new Scene();
        // An empty frame first, so the button is seen as a fresh press.
        scene.Frame("");
        Assert.False(scene.quit);
        scene.Frame(button);
        Assert.True(scene.quit);
    }

    [Fact]
    public void TheSticksDriveTheRobotWithTheCameraBehind()
    {
        Scene scene = new Scene();
        Quaternion rotation = scene.camera.transform.rotation;
        scene.Frame("LeftStickX=1 LeftStickY=0.5 RightStickX=1");
        scene.Frame("");
        Rigidbody body = scene.robot.GetComponent<Rigidbody>();
        RobotController driver = scene.robot.GetComponent<RobotController>();
        Vector3 position = scene.robot.transform.position;
        Assert.True(body.velocity.x > 0);
        // Expects x to be twice the size of z with the opposite sign, matching LeftStickX = 1 and
        // LeftStickY = 0.5.
        Assert.Equal(-2 * body.velocity.z, body.velocity.x, 3);
        Assert.True(body.angularVelocity.y > 0);
        // Movement and turning, each divided by its own force, are expected to scale the same way.
        Assert.Equal(body.velocity.x / driver.moveForce, body.angularVelocity.y / driver.rotateForce, 6);
        Assert.True(position.x > 0);
        Assert.Equal(position + new Vector3(0, 8.39f, -10), scene.camera.transform.position);
        Assert.Equal(rotation, scene.camera.transform.rotation);
    }

    [Fact]
    public void EachStrokeLetterNamesItsGridColumnAndRow()
    {
        Scene scene = Round("Square");
        HashSet<string> named = new HashSet<string>();
        // Twelve pairs of stroke position and letter exist: four letters can appear at each of the
        // three positions. The loop varies n and follows each newly lit goal until all twelve have
        // hit, with at most 1000 codes tried.
        for (int n = 0; n < 1000 && named.Count < 12; n++)
        {
            string code = Code(Lit(scene), n);
            Type(scene, code);
            Assert.Equal("Green", scene.Ground());
            for (int i = 0; i < 3; i++) named.Add(i + code.Substring(i, 1));
        }
        Assert.Equal(12, named.Count);
    }

    [Fact]
    public void AHeldPadCountsOnceAndOnlyTheHorizontalStrokeOfTwoAxes()
    {
        Scene scene;
        do scene = Round("Square");
        while (!Code(Lit(scene), 1).Any(stroke => stroke == 'L' || stroke == 'R'));
        string code = Code(Lit(scene), 1);
        foreach (char stroke in code)
        {
            Assert.Equal("Ground", scene.Ground());
            // Horizontal strokes are sent with DPAD_Y=1 as well, and each push is held for two
            // frames. Only one stroke, the horizontal one, is expected to count each time.
            string push = stroke == 'L' || stroke == 'R' ? Push[stroke] + " DPAD_Y=1" : Push[stroke];
            scene.Frame(push);
            scene.Frame(push);
            scene.Frame("");
        }
        Assert.Equal("Green", scene.Ground());
    }

    [Fact]
    public void TheGroundTurnsBackASecondAfterTheLastCode()
    {
        Scene scene = Round("Square");
        Type(scene, Other(Lit(scene)));
        scene.Frame("wait 0.7");
        // The first miss was 0.7 s earlier. The ground should stay red because the last miss is
        // only 0.7 s old, then return to normal once 1.2 s have passed since it.
        Type(scene, Other(Lit(scene)));
        scene.Frame("wait 0.7");
        Assert.Equal("Red", scene.Ground());
        scene.Frame("wait 0.5");
        Assert.Equal("Ground", scene.Ground());
    }
}
