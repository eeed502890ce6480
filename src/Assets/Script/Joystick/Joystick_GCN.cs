/*
 * Reads a GameCube-style pad through Unity's legacy Input API. Named buttons are mapped to button
 * numbers, and Unity's key strings are built as "joystick <id> button <n>". Sticks are read from
 * per-joystick axes with a dead zone. The shoulder buttons LB and RB are registered as axis-backed
 * buttons on axes 4 and 5.
 */
using UnityEngine;

public class Joystick_GCN : Joystick
{
	public Joystick_GCN(int _id)
	{
		id = _id;
		type = "gcn";
        axis_buttons.Add(new AxisToButton("LB","joystick "+_id+" axis "+4.ToString(),0.1f));
        axis_buttons.Add(new AxisToButton("RB","joystick "+_id+" axis "+5,0.1f));
        button_colors.Add("A", FTools.ColorFromHex("#96ff6c"));
        button_colors.Add("X", FTools.ColorFromHex("#adadad"));
        button_colors.Add("Y", FTools.ColorFromHex("#adadad"));
        button_colors.Add("B", FTools.ColorFromHex("#ff6c73"));
    }

    public override bool NameIsPossible(string name)
    {
        // The checks run in order, so a name with "mayflash" or "gamecube" is accepted even if it
        // also contains "wireless" or "xbox". A name matching none of the words is also accepted.
        if(name.ToLower().Contains("mayflash"))
        {
            return true;
        }
        if(name.ToLower().Contains("gamecube"))
        {
            return true;
        }
        if(name.ToLower().Contains("wireless"))
        {
            return false;
        }
        if(name.ToLower().Contains("xbox"))
        {
            return false;
        }
        return true;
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
            case "Y": return 3;
            case "B": return 0;
            case "Start": return 9;
        }
        // Any name not listed, including LB and RB, falls back to button 5.
        return 5;
    }

	protected override float _Axis(string axis)
	{
		// For example, "L_X" on joystick 2 reads the Unity axis "L_XAxis_2".
		axis = axis + "Axis";
		float value = Input.GetAxis(axis + "_" + id);
		// Readings below 0.2 either way count as centred, so stick drift near rest is ignored.
		if(Mathf.Abs(value) < 0.2f)
		{
			return 0;
		}
		return value;
	}
}
