/*
 * Maps abstract button and axis names to keyboard keys for one of two fixed layouts: layout 1 uses
 * letters, space and the left modifiers, layout 2 uses arrows, the numeric keypad and the right
 * modifiers. Each query first turns the button name into a key string with MapKey, then reads
 * Unity's Input either by that name or, for strings containing "kp", by the KeyCode MapKeypad
 * builds.
 */
using UnityEngine;

[System.Serializable]
public class Joystick_Keyboard : Joystick
{
	int num = 1;
	/// <summary>
	/// Layouts 1 and 2 each get their own type label; any other number gets a third label and no
	/// keys at all, since MapKey then returns an empty string.
	/// </summary>
	public Joystick_Keyboard(int _id, int _num)
	{
		id = _id;
		num = _num;
		if(num == 1)
		{
			type = "keyboard_left";
		}
		else if(num == 2)
		{
			type = "keyboard_right";
		}
		else
		{
			type = "keyboard_null";
		}
	}

    KeyCode MapKeypad(string kp)
    {
        if(kp.Contains("kp"))
        {
            kp = kp.Substring(2);
        }
        else
        {
            return 0;
        }
        if(kp.ToLower().Contains("enter") || kp.ToLower().Contains("return"))
        {
            return KeyCode.KeypadEnter;
        }
        // Whatever follows "kp" must parse as a number here, or int.Parse throws; the cast
        // expression below reduces to 256 plus the digit, so "kp4" gives 260.
        int digit = int.Parse(kp);
        return (KeyCode) (System.Int32.MaxValue - (System.Int32.MaxValue - 256) + digit);
    }

	protected override bool _ButtonDown(string button)
	{
		string key = MapKey(button);
		if(key.Contains("kp"))
		{
			return Input.GetKeyDown(MapKeypad(key));
		}
		return Input.GetKeyDown(key);
	}

	protected override bool _ButtonHold(string button)
	{
		string key = MapKey(button);
		if(key.Contains("kp"))
		{
			return Input.GetKey(MapKeypad(key));
		}
		return Input.GetKey(key);
	}

	protected override bool _ButtonUp(string button)
	{
		string key = MapKey(button);
		if(key.Contains("kp"))
		{
			return Input.GetKeyUp(MapKeypad(key));
		}
		return Input.GetKeyUp(key);
	}

	string MapKey(string button)
	{
		if(num == 1)
		{
			switch(button)
			{
				case "Up":
					return "w";
				case "Down":
					return "s";
				case "Left":
					return "a";
				case "Right":
					return "d";
				case "A":
					return "space";
				case "X":
					return "h";
				case "Y":
					return "u";
				case "B":
					return "i";
				case "Start":
					return "return";
				case "LB": return "left shift";
				case "RB": return "left ctrl";
			}
			return "";
		}
		else if(num == 2)
		{
			switch(button)
			{
				case "Up":
					return "up";
				case "Down":
					return "down";
				case "Left":
					return "left";
				case "Right":
					return "right";

				case "A":
					return "kp0";
				case "X":
					return "kp4";
				case "Y":
					return "kp8";
				case "B":
					return "kp9";
				case "Start":
					return "kpreturn";
				case "LB": return "right shift";
				case "RB": return "right ctrl";
			}
			return "";
		}

		return "";
	}

	protected override float _Axis(string axis)
	{
		string aR = "";
		string aL = "";
		switch(axis)
		{
			case "L_X":
				aR = MapKey("Left");
				aL = MapKey("Right");
				break;
			case "R_X":
				return 0;
			case "L_Y":
				aR = MapKey("Down");
				aL = MapKey("Up");
				break;
			case "R_Y":
				return 0;
		}
		bool stateR, stateL;
		if(aR.Contains("kp"))
		{
			stateR = Input.GetKey(MapKeypad(aR));
		}
		else
		{
			stateR = Input.GetKey(aR);
		}
		if(aL.Contains("kp"))
		{
			stateL = Input.GetKey(MapKeypad(aL));
		}
		else
		{
			stateL = Input.GetKey(aL);
		}
		// For L_X, Left is paired with -1 and Right with +1; holding both or neither gives 0, so
		// holding a and d together in layout 1 yields 0.
		if(stateR == stateL)
		{
			return 0;
		}
		if(stateR)
		{
			return -1;
		}
		else if(stateL)
		{
			return 1;
		}
		else
		{
			return 0;
		}
	}
}
