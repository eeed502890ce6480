// What a CPU wants pressed: the same as a remote player's VirtualControl.
public class AI_ControlsDesire : VirtualControl
{
    public AI_ControlsDesire(string _button_or_axis, float _value) : base(_button_or_axis, _value)
    {
    }
}
