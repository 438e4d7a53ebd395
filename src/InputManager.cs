using System;
using UnityEngine;

/// <summary>
/// Input Manager for gubgle controller
/// </summary>
public class InputManager : MonoBehaviour
{
    /// <summary>
    /// The Main Game Controller
    /// </summary>
    public GameController controller;

    /// <summary>
    /// Variables used for DPad and Button states
    /// </summary>
    private float dpadX, dpadY;
    private bool stateY, prevStateY;
    private bool stateX, prevStateX;

    /// <summary>
    /// String to store up to 3 strokes
    /// </summary>
    private String keyStroke = "";
    private String prevStroke = "";

    /// <summary>
    /// Start is called before the first frame update
    /// </summary>
    void Start()
    {
        
    }

    /// <summary>
    /// Update is called once per frame
    /// </summary>
    void Update()
    {
        // Start and End react to button release while Running reacts to press, so the press that
        // starts a round is not read again as a Circle reset.
        if (controller.GetState() == GameController.STATE.Start)
        {
            if (Input.GetButtonUp("Square"))
                controller.StartGame(GameController.MODE.Unlimited);
            else if (Input.GetButtonUp("Circle"))
                controller.StartGame(GameController.MODE.Timed);
        }
        else if (controller.GetState() == GameController.STATE.Running)
        {
            if(Input.GetButtonDown("Options")) controller.EndGame();

            // Circle discards a partly entered code so the player can start the three-press entry
            // over.
            if (Input.GetButtonDown("Circle"))
                keyStroke = "";

            // Absolute values are passed so a press in either direction counts as an edge on that
            // axis; the sign is read again in ProcessInput.
            UpdateStates(Math.Abs(Input.GetAxis("DPAD_X")), Math.Abs(Input.GetAxis("DPAD_Y")));

            ProcessInput();
        }
        else if (controller.GetState() == GameController.STATE.End)
        {
            if (Input.GetButtonDown("Triangle"))
            {
                // Strokes typed before the round ended must not count toward the next round's code.
                keyStroke = "";
                controller.Restart();
            }
        }
        if(Input.GetButtonDown("Share") || Input.GetButtonDown("Escape"))
        {
            Application.Quit();
        }
    }

    /// <summary>
    /// Update the states of the dpad
    /// 
    /// "State" variables represent true/false for the axis
    /// "prevState" variables represent true/false for the previous frame of the axis
    /// </summary>
    private void UpdateStates(float xInput, float yInput)
    {
        stateX = false; stateY = false;
        // Edge detection: a stroke is reported only on the frame the axis first passes 0.2, and
        // the axis must fall below 0.2 before another one counts.
        if(!prevStateX)
        {
            if (xInput > .2)
            {
                stateX = true;
                prevStateX = true;
            }
        }
        else if(xInput < .2)
        {
            prevStateX = false;
        }

        if (!prevStateY)
        {
            if (yInput > .2)
            {
                stateY = true;
                prevStateY = true;
            }
        }
        else if (yInput < .2)
        {
            prevStateY = false;
        }
    }

    /// <summary>
    /// Determine which direction the DPad is being pressed
    /// in combination with which value its being used
    /// </summary>
    private void ProcessInput()
    {
        float xValue = Input.GetAxis("DPAD_X");
        float yValue = Input.GetAxis("DPAD_Y");
        // X is checked first, so when both axes trigger on one frame only the horizontal stroke is
        // recorded.
        if (stateX)
        {
            if (xValue > 0)
                AddStroke("R");
            else if (xValue < 0)
                AddStroke("L");
        }
        else if (stateY)
        {
            if (yValue > 0)
                AddStroke("U");
            else if (yValue < 0)
                AddStroke("D");
        }
    }

    /// <summary>
    /// Adds a stroke to the keystroke string
    /// 
    /// Clears the keystroke string if it's full
    /// but provides it to the processing method
    /// beforehand
    /// </summary>
    /// <param name="stroke">Direction that should be pressed added
    ///                      to keystroke string
    /// </param>
    private void AddStroke(String stroke)
    {
        // The code is always processed and cleared on reaching three strokes, so the length never
        // exceeds three.
        if(keyStroke.Length < 3)
            keyStroke += stroke;
        if (keyStroke.Length == 3)
        {
            prevStroke = keyStroke;
            ProcessGoal();
            keyStroke = "";
        }
    }

    /// <summary>
    /// Parses keystrokes into a grid
    /// </summary>
    private void ProcessGoal()
    {
        int grid = 0;
        int column = 0;
        int row = 0;

        // First stroke picks the grid: L is 0, U or D is 1, R is 2.
        grid = (keyStroke[0] == 'U' || keyStroke[0] == 'D') ? 1 
             : (keyStroke[0] == 'R') ? 2
             : 0;

        column = (keyStroke[1] == 'U' || keyStroke[1] == 'D') ? 1 
               : (keyStroke[1] == 'R') ? 2
               : 0;

        // Third stroke picks the row with a different mapping: U is 0, L or R is 1, D is 2.
        row = (keyStroke[2] == 'L' || keyStroke[2] == 'R') ? 1 
            : (keyStroke[2] == 'D') ? 2
            : 0;

        controller.SelectGoal(grid, column, row);
    }
}
