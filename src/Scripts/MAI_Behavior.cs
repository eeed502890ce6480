/*
 * Base for behaviours; DoUpdate forwards the desires list to overridable _DoUpdate, empty by
 * default.
 */
using System.Collections.Generic;
using UnityEngine;

public class MAI_Behavior
{
	public ModularAI parent;
	public void DoUpdate(List<AI_ControlsDesire> controls)
	{
		_DoUpdate(controls);
	}

	protected virtual void _DoUpdate(List<AI_ControlsDesire> controls)
	{

	}
}
