/*
 * Reads an N64-style pad through Unity's legacy Input API. It uses the same button-string and
 * axis-name scheme as the other wired pads. Y and B are registered as axis-backed buttons on axes
 * 4 and 3, and the stick dead zone is 0.05.
 */
using UnityEngine;

public class Joystick_N64 : Joystick
{
	public Joystick_N64(int _id)
	{
		id = _id;
		type = "n64";
        button_colors.Add("A", FTools.ColorFromHex("#96ff6c"));
        button_colors.Add("X", FTools.ColorFromHex("#ffdb6c"));
        button_colors.Add("Y", FTools.ColorFromHex("#ffdb6c"));
        button_colors.Add("B", FTools.ColorFromHex("#ff6c73"));
        axis_buttons.Add(new AxisToButton("Y","joystick "+_id+" axis "+4.ToString(),0.3f));
        axis_buttons.Add(new AxisToButton("B","joystick "+_id+" axis "+3,0.3f));
    }

	protected override bool _ButtonDown(string button)
	{
		int btn = MapButton(button);
        return Input.GetKeyDown("joystick "+id+" button "+btn);
	}

	protected override bool _ButtonHold(string button)
	{
		int btn = MapButton(button);
        return Input.GetKey("joystick "+id+" button "+btn);
	}

	protected override bool _ButtonUp(string button)
	{
        int btn = MapButton(button);
        return Input.GetKeyUp("joystick "+id+" button "+btn);
	}

    int MapButton(string button)
    {
        switch(button)
        {
            case "A": return 1;
            case "X": return 2;
            // Y and B have no case here, so when polled as keys they fall back to button 5 like
            // any other unlisted name.
            case "RB": return 7;
            case "LB": return 9;
            case "Start": return 8;
        }
        return 5;
    }

	protected override float _Axis(string axis)
	{
		axis = axis + "Axis";
		float value = Input.GetAxis(axis + "_" + id);
		// This dead zone is a quarter of the 0.2 that the GameCube and Switch Pro readers use.
		if(Mathf.Abs(value) < 0.05f)
		{
			return 0;
		}
		return value;
	}
}
