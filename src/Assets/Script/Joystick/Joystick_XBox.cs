/*
 * Reads a controller through per-id Input Manager entries named as the button or axis plus the id,
 * and gives stick values a 0.3 dead zone and a squared response.
 */
using UnityEngine;

public class Joystick_XBox : Joystick
{
	public Joystick_XBox(int _id)
	{
		id = _id;
		type = "xbox";
        button_colors.Add("A", FTools.ColorFromHex("#96ff6c"));
        button_colors.Add("X", FTools.ColorFromHex("#6caeff"));
        button_colors.Add("Y", FTools.ColorFromHex("#ffdb6c"));
        button_colors.Add("B", FTools.ColorFromHex("#ff6c73"));
    }

	protected override bool _ButtonDown(string button)
	{
		return Input.GetButtonDown(button + "_" + id);
	}

	protected override bool _ButtonHold(string button)
	{
		return Input.GetButton(button + "_" + id);
	}

	protected override bool _ButtonUp(string button)
	{
		return Input.GetButtonUp(button + "_" + id);
	}

	protected override float _Axis(string axis)
	{
		axis = axis + "Axis";
		float value = Input.GetAxis(axis + "_" + id);
		if(Mathf.Abs(value) < 0.3f)
		{
			return 0;
		}
		value = Mathf.Clamp(value,-1,1);
		float sign = 1;
		if(value < 0)
		{
			sign = -1;
		}
		// Squaring keeps the sign and softens small tilts: 0.5 becomes 0.25, -0.8 becomes -0.64,
		// and output just past the dead zone starts near 0.09.
		value = Mathf.Pow(value,2)*sign;
		return value;
	}
}
