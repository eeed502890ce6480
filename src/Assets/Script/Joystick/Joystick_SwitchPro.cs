/*
 * Reads a Switch Pro controller through Unity's legacy Input API. It uses the same "joystick <id>
 * button <n>" strings and "<axis>Axis_<id>" axis names as the other pads. This reader has its own
 * face-button layout, a 0.2 dead zone, and no axis-backed buttons.
 */
using UnityEngine;

public class Joystick_SwitchPro : Joystick
{
    public Joystick_SwitchPro(int _id)
    {
        id = _id;
        type = "switchpro";
        button_colors.Add("A", FTools.ColorFromHex("#96ff6c"));
        button_colors.Add("X", FTools.ColorFromHex("#6caeff"));
        button_colors.Add("Y", FTools.ColorFromHex("#ffdb6c"));
        button_colors.Add("B", FTools.ColorFromHex("#ff6c73"));
    }

    public override bool NameIsPossible(string name)
    {
        // The match is case-insensitive, and only names containing "switch" are accepted.
        if(name.ToLower().Contains("switch"))
        {
            return true;
        }
        return false;
    }

    protected override bool _ButtonDown(string button)
    {
        int btn = MapButton(button);
        return Input.GetKeyDown("joystick " + id + " button " + btn);
    }

    protected override bool _ButtonHold(string button)
    {
        int btn = MapButton(button);
        return Input.GetKey("joystick " + id + " button " + btn);
    }

    protected override bool _ButtonUp(string button)
    {
        int btn = MapButton(button);
        return Input.GetKeyUp("joystick " + id + " button " + btn);
    }

    int MapButton(string button)
    {
        switch(button)
        {
            case "A": return 1;
            // X and B sit on 0 and 2 here, while the GameCube mapping puts them on 2 and 0.
            case "X": return 0;
            case "Y": return 3;
            case "B": return 2;
            case "Start": return 9;
            case "LB": return 4;
        }
        // RB and any other name not listed fall back to button 5.
        return 5;
    }

    protected override float _Axis(string axis)
    {
        axis = axis + "Axis";
        float value = Input.GetAxis(axis + "_" + id);
        // For example, a reading of 0.15 returns 0, while 0.25 is passed through unchanged.
        if(Mathf.Abs(value) < 0.2f)
        {
            return 0;
        }
        return value;
    }
}
