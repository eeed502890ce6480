/*
 * Feeds joystick input from control lists that are pushed in from outside through SetDesires.
 * ChildUpdate binds the joystick to its fighter, then snapshots the current list into prevdesires
 * on each update. Press and release edges come from comparing that snapshot with the list.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A named button or axis paired with its value. For buttons, a value above 0.5 means pressed.
/// </summary>
public class VirtualControl
{
    public string button_or_axis;
    public float value;
    public VirtualControl(string _button_or_axis, float _value) 
    {
        button_or_axis = _button_or_axis;
        value = _value;
    }
}

public class Joystick_Remote : Joystick
{
    public string localType = "xbox";

    List<VirtualControl> desires = new List<VirtualControl>();
    List<VirtualControl> prevdesires = new List<VirtualControl>();
    private Fighter myFighter;
    public Joystick_Remote(int _id)
    {
        id = _id;
        type = "remote";
    }
    protected override void ChildUpdate()
    {
        if(Fighter.ALL_FIGHTERS == null)
        {
            return;
        }
        if(myFighter == null)
        {
            // Before binding, this clears whatever list is currently held, which may be one passed
            // in through SetDesires.
            desires.Clear();
            for(int i = 0; i < Fighter.ALL_FIGHTERS.Count; i++)
            {
                if(JoystickManager.GetPlayerJoystick(Fighter.ALL_FIGHTERS[i].player) == this)
                {
                    myFighter = Fighter.ALL_FIGHTERS[i];
                    break;
                }
            }
        }
        else
        {
            // Unlike the CPU joystick, desires is not refilled here. It keeps its last contents
            // until SetDesires replaces it, so a held input stays held between updates.
            prevdesires.Clear();
            prevdesires.AddRange(desires);
        }
    }

    public void SetDesires(List<VirtualControl> des)
    {
        // The caller's list is stored by reference, so later changes the caller makes to it show
        // up here directly.
        desires = des;
    }

    bool Des_Button(string button, List<VirtualControl> _des)
    {
        for(int i = 0; i < _des.Count; i++)
        {
            VirtualControl desire = _des[i];
            if(desire.button_or_axis.Equals(button) && desire.value > 0.5f)
            {
                return true;
            }
        }
        return false;
    }
    float Des_Axis(string axis, List<VirtualControl> _des)
    {
        for(int i = 0; i < _des.Count; i++)
        {
            VirtualControl desire = _des[i];
            if(desire.button_or_axis.Equals(axis))
            {
                return desire.value;
            }
        }
        return 0;
    }

	protected override bool _ButtonDown(string button)
	{
        // True while desires has the button and the previous snapshot does not, which lasts until
        // the next ChildUpdate copies desires over.
        return (Des_Button(button,desires) && !Des_Button(button,prevdesires));
	}

	protected override bool _ButtonHold(string button)
	{
        return (Des_Button(button,desires) && Des_Button(button,prevdesires));
	}

	protected override bool _ButtonUp(string button)
	{
		return (!Des_Button(button,desires) && Des_Button(button,prevdesires));
	}

	protected override float _Axis(string axis)
	{
        return Des_Axis(axis,desires);
	}
}
