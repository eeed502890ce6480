/*
 * Turns a fighter's AI output into joystick input. Each update, ChildUpdate first looks for the
 * fighter whose player is bound to this joystick. Once that fighter is found, ChildUpdate moves
 * the current desires into prevdesires and refills desires from the fighter's ai.output. The
 * button queries compare the two lists to find presses, holds and releases. cpu_type picks the
 * behaviour: "basic" reads the desires, "backforth" only swings L_X, and any other value gives no
 * input.
 */
using System.Collections.Generic;
using UnityEngine;

public class Joystick_CPU : Joystick
{
    public string cpu_type = "";

    List<AI_ControlsDesire> desires = new List<AI_ControlsDesire>();
    List<AI_ControlsDesire> prevdesires = new List<AI_ControlsDesire>();
    private Fighter myFighter;
	public Joystick_CPU(int _id)
	{
		id = _id;
		type = "cpu";
	}
    protected override void ChildUpdate()
    {
        if(Fighter.ALL_FIGHTERS == null)
        {
            return;
        }
        if(myFighter == null)
        {
            // Until a fighter is bound, desires stays empty, so nothing reads as pressed.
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
            prevdesires.Clear();
            prevdesires.AddRange(desires);
            desires.Clear();
            if(myFighter.ai != null)
            {
                desires.AddRange(myFighter.ai.output);
            }
        }
    }

    bool Des_Button(string button, List<AI_ControlsDesire> _des)
    {
        for(int i = 0; i < _des.Count; i++)
        {
            AI_ControlsDesire desire = _des[i];
            // A button counts as pressed only above 0.5, and any matching entry that passes is
            // enough.
            if(desire.button_or_axis.Equals(button) && desire.value > 0.5f)
            {
                return true;
            }
        }
        return false;
    }
    float Des_Axis(string axis, List<AI_ControlsDesire> _des)
    {
        for(int i = 0; i < _des.Count; i++)
        {
            AI_ControlsDesire desire = _des[i];
            if(desire.button_or_axis.Equals(axis))
            {
                // Only the first entry that names the axis is used.
                return desire.value;
            }
        }
        return 0;
    }

	protected override bool _ButtonDown(string button)
	{
        // Pressed now but not in the previous snapshot, so this is true for a single update per
        // press.
        return cpu_type.Equals("basic") && (Des_Button(button,desires) && !Des_Button(button,prevdesires));
	}

	protected override bool _ButtonHold(string button)
	{
        return cpu_type.Equals("basic") && (Des_Button(button,desires) && Des_Button(button,prevdesires));
	}

	protected override bool _ButtonUp(string button)
	{
		return cpu_type.Equals("basic") && (!Des_Button(button,desires) && Des_Button(button,prevdesires));
	}

	protected override float _Axis(string axis)
	{
        if(cpu_type.Equals("backforth") && axis.Equals("L_X"))
        {
            // The sine changes sign every pi/10 seconds (about 0.31 s), so the stick flips between
            // full left and full right at that rate.
            if(Mathf.Sin(Time.timeSinceLevelLoad*10.0f) > 0)
            {
                return -1;
            }
            else
            {
                return 1;
            }
        }
        else if(cpu_type.Equals("basic"))
        {
            return Des_Axis(axis,desires);
        }
        return 0;
	}
}
