/*
 * Turns analog axes into button-style press, hold and release states and gives a base joystick
 * that answers button and axis queries by name. Joystick.Update advances every AxisToButton and
 * then a subclass hook. Its ButtonDown, ButtonHold and ButtonUp check those axis buttons before
 * falling back to virtual per-device methods. Axis readings for "L_X" and "L_Y" pass through a
 * per-half-axis calibration that keeps shrinking its stored scale as larger inputs arrive.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class AxisToButton
{
    [SerializeField]
    public string button = "";
    public string axis_to_watch;
    public float threshold = 0.3f;
    public bool if_below;

    public bool btn_down;
    public bool btn_hold;
    public bool btn_up;

    /// <summary>
    /// Axis value from the previous Update (or the constructor), compared with the current one to
    /// detect edges.
    /// </summary>
    float prev;

    public AxisToButton(string button_name, string axis, float thresh, bool _if_below = false)
    {
        button = button_name;
        axis_to_watch = axis;
        threshold = thresh;
        if_below = _if_below;

        // Seeds prev with the current reading so an axis already past the threshold at creation
        // reports hold, not down, on the first Update.
        prev = Input.GetAxis(axis);
    }

    /// <summary>
    /// Inclusive test: with threshold 0.3 and if_below false, 0.3 counts as pressed; with if_below
    /// true, anything at or under the threshold does.
    /// </summary>
    bool Thresh(float f)
    {
        if (if_below)
        {
            return f <= threshold;
        }
        else
        {
            return f >= threshold;
        }
    }

    public void Update()
    {
        float now = Input.GetAxis(axis_to_watch);
        // Compares this reading with the previous one: pressed now but not before gives down,
        // pressed both times gives hold, released now after pressed gives up, otherwise all flags
        // clear.
        if (Thresh(now))
        {
            if(!Thresh(prev))
            {
                btn_down = true;
                btn_hold = false;
                btn_up = false;
            }
            else
            {
                btn_hold = true;
                btn_down = false;
                btn_up = false;
            }
        }
        else
        {
            if(Thresh(prev))
            {
                btn_up = true;
                btn_hold = false;
                btn_down = false;
            }
            else
            {
                btn_up = false;
                btn_hold = false;
                btn_down = false;
            }
        }
        prev = now;
    }
}

[System.Serializable]
public class Joystick
{
    public int id = 1;
    public string type = "";

    /// <summary>
    /// Set to -1 here and not read anywhere in this class.
    /// </summary>
    public int nid = -1;

    protected Dictionary<string, string> input_names = new Dictionary<string, string>();
    protected Dictionary<string, Color> button_colors = new Dictionary<string, Color>();
    /// <summary>
    /// Maps a name to this device's own name, returning the input unchanged when no mapping exists.
    /// </summary>
    public string GetInputName(string input)
    {
        if (input_names.ContainsKey(input))
        {
            return input_names[input];
        }
        return input;
    }

    /// <summary>
    /// When the name isn't already native, it is translated through GetInputName first; unknown
    /// names give black.
    /// </summary>
    public Color GetButtonColor(string input, bool name_is_joystick_native = true)
    {
        if(!name_is_joystick_native)
        {
            input = GetInputName(input);
        }
        if (button_colors.ContainsKey(input))
        {
            return button_colors[input];
        }
        return Color.black;
    }

    public virtual bool NameIsPossible(string name)
    {
        return true;
    }

    [SerializeField]
    protected List<AxisToButton> axis_buttons = new List<AxisToButton>();

    /// <summary>
    /// Axis buttons must advance before ChildUpdate and before any query, since their flags only
    /// change here.
    /// </summary>
    public void Update()
    {
        for(int i = 0; i < axis_buttons.Count; i++)
        {
            axis_buttons[i].Update();
        }
        ChildUpdate();
    }

    protected virtual void ChildUpdate()
    {
        
    }

    /// <summary>
    /// One learned scale per half-axis: L_X positive, L_X negative, L_Y positive, L_Y negative,
    /// each starting at 10.
    /// </summary>
    float[] calib_L = new float[] { 10, 10, 10, 10 };

    void Init()
    {
        
    }

    public Joystick()
    {
        Init();
    }

    public Joystick(int _id)
    {
        id = _id;
        type = "";
        Init();
    }

    /// <summary>
    /// The first axis button whose name matches wins, even if its flag is false; only unmatched
    /// names reach the device-specific _ButtonDown.
    /// </summary>
    public bool ButtonDown(string button)
    {
        for(int i = 0; i < axis_buttons.Count; i++)
        {
            if(axis_buttons[i].button.Equals(button))
            {
                return axis_buttons[i].btn_down;
            }
        }
        bool ret = _ButtonDown(button);
        return ret;
    }

    public bool ButtonHold(string button)
    {
        for (int i = 0; i < axis_buttons.Count; i++)
        {
            if (axis_buttons[i].button.Equals(button))
            {
                return axis_buttons[i].btn_hold;
            }
        }
        bool ret =  _ButtonHold(button);
        return ret;
    }

    public bool ButtonUp(string button)
    {
        for (int i = 0; i < axis_buttons.Count; i++)
        {
            if (axis_buttons[i].button.Equals(button))
            {
                return axis_buttons[i].btn_up;
            }
        }
        bool ret =  _ButtonUp(button);
        return ret;
    }

    public float Axis(string axis)
    {
        float ret = _Axis(axis);
        ret = Calib(axis, ret);
        return ret;
    }

    /// <summary>
    /// A reading is multiplied by the stored scale, and whenever the product's magnitude passes 1,
    /// the scale is reduced so that product becomes exactly ±1 and kept. For example, with scale
    /// 10, a reading of 0.5 gives 5, so the scale becomes 2 and the result 1. A later 0.25 then
    /// gives 0.5, so the largest reading seen so far maps to full deflection. Other axis names pass
    /// through unchanged.
    /// </summary>
    float Calib(string axis, float value)
    {
        int calib_ind = -1;
        if(axis.Equals("L_X"))
        {
            if (value >= 0)
            {
                calib_ind = 0;
            }
            else
            {
                calib_ind = 1;
            }
        }
        else if (axis.Equals("L_Y"))
        {
            if (value >= 0)
            {
                calib_ind = 2;
            }
            else
            {
                calib_ind = 3;
            }
        }
        if(calib_ind >= 0)
        {
            float calibrated_max = calib_L[calib_ind];
            float input = value * calibrated_max;
            if(Mathf.Abs(input) > 1.0f)
            {
                calibrated_max = calibrated_max / Mathf.Abs(input);
                calib_L[calib_ind] = calibrated_max;
                input = value * calibrated_max;
            }
            return input;
        }
        return value;
    }

    /// <summary>
    /// Defaults for a device with no buttons or axes; subclasses override these with real reads.
    /// </summary>
    protected virtual bool _ButtonDown(string button)
    {
        return false;
    }
    protected virtual bool _ButtonHold(string button)
    {
        return false;
    }
    protected virtual bool _ButtonUp(string button)
    {
        return false;
    }
    protected virtual float _Axis(string axis)
    {
        return 0;
    }

    /// <summary>
    /// Stops at the first name in JoystickManager.button_names that reports a press this update.
    /// </summary>
    public bool AnyButtonDown()
    {
        for(int i = 0; i < JoystickManager.button_names.Length; i++)
        {
            if (ButtonDown(JoystickManager.button_names[i])) return true;
        }
        return false;
    }
}
