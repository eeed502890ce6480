using UnityEngine;
using UnityEngine.UI;


/* Used for creating Custom controls, instead of the default Input Acting controls of 10/23/19. */
public class Controls
{
    /* Checks ButtonHold and ButtonDown together.  */
	public static bool ButtonAtAll(string s, int pnum)
	{
		return (ButtonDown(s, pnum) || ButtonHold(s, pnum));
	}
	/* Check if button is being pressed this frame but wasn't the previous frame.  */
	public static bool ButtonDown(string s, int pnum)
	{
		return JoystickManager.ButtonDown(s, pnum);
	}

    /* Check if the button is being pressed this frame but wasn't the previous frame; returns true for any player joystick.  */
    public static bool ButtonDownAny(string s)
    {
        return
            (	
                ButtonDown(s, 1) || 
                ButtonDown(s, 2) || 
                ButtonDown(s, 3) || 
                ButtonDown(s, 4)
            );
    }

	/* Check if a button is being pressed.  */
	public static bool ButtonHold(string s, int pnum)
	{
		return JoystickManager.ButtonHold(s, pnum);
	}
	/* Check if a button had just been released this frame.  */
	public static bool ButtonUp(string s, int pnum)
	{
		return JoystickManager.ButtonUp(s, pnum);
	}
	
		
	/* Check the left joystick's movement.  */
	public static Vector2 LStick(int pnum)
	{
		return new Vector2(JoystickManager.Axis("L_X", pnum),JoystickManager.Axis("L_Y", pnum));
	}
	/* Check the right joystick or right DPAD's movement.  */
	public static Vector2 RStick(int pnum)
	{
		return new Vector2(JoystickManager.Axis("R_X", pnum),JoystickManager.Axis("R_Y", pnum));
	}
}
