using UnityEngine;

//Presses button with the stick aimed at the target when it is within range, in any direction.
public class AI_AU_Generic_StickFreedom : AI_AU_DirectedAttack
{
	public AI_AU_Generic_StickFreedom(string _button, float _range, bool _groundOnly) : base(_button, Vector2.up, 180f, _range, _groundOnly, Vector2.zero)
	{
	}

	protected override Vector2 Stick(Vector2 toTarget)
	{
		return toTarget.normalized;
	}
}
