using System.Diagnostics;
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

/// <summary>
/// Main controller for the gubgled visual keystroke training game
/// </summary>
public class GameController : MonoBehaviour
{
    public enum MODE { Unlimited, Timed }
    public enum STATE { Start, Running, End }

    private int[] randomGoal = new int[2];
    private Stopwatch stopwatch = new Stopwatch();
    private List<long> timers = new List<long>();
    private Stopwatch indicator = new Stopwatch();
    private Stopwatch gameTimer = new Stopwatch();


    public GameObject startScreen;
    public GameObject endScreen;
    public GameObject gameOverlay;

    public GameObject accuracyObject;
    public TextMeshProUGUI accuracyText;
    public GameObject timerObject;
    public TextMeshProUGUI timerText;
    public TextMeshProUGUI correct;
    public TextMeshProUGUI incorrect;
    public TextMeshProUGUI averageTime;

    public DateTime startTime;
    public DateTime newTime;

    private bool goalSelected;
    private int[] selectedGoal;

    /// <summary>
    /// First row of goals on board
    /// </summary>
    public GameObject[] topRow = new GameObject[9];

    /// <summary>
    /// Middle row of goals on board
    /// </summary>
    public GameObject[] middleRow = new GameObject[9];

    /// <summary>
    /// Bottom row of goals on board
    /// </summary>
    public GameObject[] bottomRow = new GameObject[9];

    /// <summary>
    /// 2D array of goals on board
    /// </summary>
    public GameObject[,] goals = new GameObject[3, 9];

    public GameObject ground;
    private Material groundMaterial;
    private Material redMaterial;
    private Material greenMaterial;
    private Material woodMaterial;
    private Material pvcMaterial;

    private int numCorrect;
    private int numIncorrect;
    private long avgTime;

    private STATE gameState;
    private MODE gameMode;
    
    /// <summary>
    /// Start is called before the first frame update
    /// </summary>
    void Start()
    {
        this.woodMaterial = (Material)Resources.Load("Wood");
        this.pvcMaterial = (Material)Resources.Load("PVC");
        this.groundMaterial = (Material)Resources.Load("Ground");
        this.redMaterial = (Material)Resources.Load("Red");
        this.greenMaterial = (Material)Resources.Load("Green");

        // Fills the 3x9 lookup from the inspector rows; each row array must hold exactly nine
        // goals or goals has empty slots that SetColor would dereference.
        for (int i = 0; i < topRow.Length; i++)
        {
            goals[0, i] = topRow[i];
        }
        for (int i = 0; i < middleRow.Length; i++)
        {
            goals[1, i] = middleRow[i];
        }
        for (int i = 0; i < bottomRow.Length; i++)
        {
            goals[2, i] = bottomRow[i];
        }

        Restart();
    }

    /// <summary>
    /// Update is called once per frame
    /// </summary>
    void Update()
    {
        if(gameState == STATE.Running)
        {
            if(gameMode == MODE.Timed)
            {
                // Remaining time is truncated, so at 29.4 s elapsed the display shows 0 until the
                // game ends at 30 s.
                int s = (int)(30 - gameTimer.ElapsedMilliseconds / 1000.0);
                timerText.text = "Time Remaining " + s;
                // Integer division means the game ends on the first frame at or past 30000 ms.
                if(gameTimer.ElapsedMilliseconds / 1000 >= 30)
                {
                    EndGame();
                }
            }
            if(indicator.ElapsedMilliseconds > 1000)
            {
                ground.GetComponent<Renderer>().material = groundMaterial;
            }
            // A new target is chosen only after a hit or Restart clears goalSelected; the stopwatch
            // starts here, so reaction time runs from when the target turns red.
            if (!goalSelected)
            {
                randomGoal = GetRandomGoal();
                SetColor(randomGoal, "Red");
                goalSelected = true;
                stopwatch.Restart();
            }
        }
    }

    /// <summary>
    /// Checks the value of the currently selected goal against the random goal
    /// and colors it appropriately
    /// </summary>
    /// <param name="grid">Grid to select</param>
    /// <param name="column">Column within the grid</param>
    /// <param name="row">Row of the goal</param>
    public void SelectGoal(int grid, int column, int row)
    {
        // Each grid spans three columns of the nine-column board, so grid 2 column 1 maps to board
        // column 7; the row must stay 0-2 because it indexes the first dimension of goals.
        column += grid * 3;
        selectedGoal = new int[] {row, column};
        // A miss leaves goalSelected true, so the same red target stays lit until it is hit; only
        // a hit adds a reaction time.
        if(row == randomGoal[0] && column == randomGoal[1])
        {
            SetColor(randomGoal, "Original");
            goalSelected = false;
            // newTime is set here and in Restart but never read in this class, so a new target
            // appears on the very next Update.
            newTime = DateTime.Now.AddMilliseconds(GetRandomNumber());
            ground.GetComponent<Renderer>().material = greenMaterial;
            stopwatch.Stop();
            timers.Add(stopwatch.ElapsedMilliseconds);
            numCorrect++;
        }
        else
        {
            ground.GetComponent<Renderer>().material = redMaterial;
            numIncorrect++;
        }
        // Restarting the indicator on every selection keeps the green or red ground visible for
        // one second after the latest press.
        indicator.Restart();
    }

    /// <summary>
    /// Sets the color of a goal
    /// </summary>
    /// <param name="goal">Row and column of the goal to color</param>
    /// <param name="color">Color to set it to</param>
    private void SetColor(int[] goal, string color)
    {
        GameObject currentGoal = goals[goal[0], goal[1]];
        // Resetting to wood first means a goal whose tag is none of Cone, Cube or Hybrid stays
        // wood after "Original".
        currentGoal.GetComponent<Renderer>().material = woodMaterial;
        if(color.Equals("Red")) currentGoal.GetComponent<Renderer>().material.color = new Color(255, 0, 0);
        else if(color.Equals("Original"))
        {
            if (currentGoal.CompareTag("Cone"))
                currentGoal.GetComponent<Renderer>().material = pvcMaterial;
            else if (currentGoal.CompareTag("Cube") || currentGoal.CompareTag("Hybrid"))
                currentGoal.GetComponent<Renderer>().material = woodMaterial;
        }
        
    }

    /// <summary>
    /// Generates a random number of milliseconds between 200 and
    /// 5000
    /// </summary>
    /// <returns>The number of milliseconds until next goal generates</returns>
    private double GetRandomNumber()
    {
        // Next has an exclusive upper bound, so the result is 200 to 4999.
        return new System.Random().Next(200, 5000);
    }

    /// <summary>
    /// Returns a random numbers 0-26 which represent the goal to set
    /// on the board
    /// 
    /// Mod is taken to divide the value into columns
    /// Floor is used to divide the value into rows
    /// </summary>
    /// <returns>Array with 2 values, row and column</returns>
    private int[] GetRandomGoal()
    {
        // Values 0-26 map row-major: 13 gives column 4 and row (13-4)/9 = 1.
        int value = new System.Random().Next(0, 27);
        int column = value % 9;
        int row = (value - column) / 9;
        return new int[] {row, column};
    }

    public void StartGame(MODE gameMode)
    {
        this.gameMode = gameMode;
        gameState = STATE.Running;
        if(gameMode == MODE.Timed)
        {
            timerObject.SetActive(true);
            gameTimer.Restart();
        }
        else
        {
            timerObject.SetActive(false);
        }
        startScreen.SetActive(false);
        gameOverlay.SetActive(true);
    }

    public void Restart()
    {
        endScreen.SetActive(false);
        startScreen.SetActive(true);
        gameOverlay.SetActive(false);
        // Clearing the counts here lets Restart reuse the controller for a new round without
        // carrying over averages.
        timers = new List<long>();
        numCorrect = 0;
        numIncorrect = 0;
        avgTime = 0;
        // A goal still lit when the last round ended goes back to its own material, so the next
        // round lights a new one and times it from then.
        SetColor(randomGoal, "Original");
        goalSelected = false;
        gameState = STATE.Start;
        startTime = DateTime.Now;
        newTime = startTime.AddMilliseconds(GetRandomNumber());
    }

    public void EndGame()
    {
        gameState = STATE.End;
        // avgTime is zeroed only by Restart, so calling EndGame twice without restarting sums the
        // timers onto the previous average.
        for(int i = 0; i < timers.Count; i++)
        {
            avgTime += timers[i];
        }
        if (timers.Count > 0)
            avgTime /= timers.Count;
        double seconds = avgTime / 1000.0;
        int attempts = numCorrect + numIncorrect;
        // Truncates to two decimals: 2 hits in 3 attempts gives 6666/100 = 66.66.
        double accuracy = attempts > 0 ? (int)(numCorrect / (double)attempts * 10000) / 100.0 : 0;
        string accuracyString = "Accuracy: " + accuracy + "%";
        string correctString = "Correct: " + numCorrect;
        string incorrectString = "Incorrect: " + numIncorrect;
        string averageTimeString = "Average Time: " + seconds + " Seconds";
        accuracyText.text = accuracyString;
        correct.text = correctString;
        incorrect.text = incorrectString;
        averageTime.text = averageTimeString;
        gameOverlay.SetActive(false);
        endScreen.SetActive(true);
        // Accuracy is only shown for timed rounds, though it is computed in both modes.
        accuracyObject.SetActive(gameMode == MODE.Timed);
    }

    public STATE GetState()
    {
        return gameState;
    }
}
