/*
 * Drives a computer-controlled fighter by filling output with desired control inputs. DoUpdate
 * thinks again on a jittered interval. RegUpdate recovers from ledge or downed states by pressing
 * A; otherwise it tries each registered ability against fighters ordered by distance and falls
 * back to behaviours. Stick entries then receive random noise.
 */
using System.Collections.Generic;
using UnityEngine;

public class ModularAI
{
	public Fighter parent;
	[HideInInspector]
	public Fighter aggro;

	public List<AI_AbilityUnderstanding> abilities = new List<AI_AbilityUnderstanding>();

	public List<AI_ControlsDesire> output = new List<AI_ControlsDesire>();
	public List<MAI_Behavior> behaviors = new List<MAI_Behavior>();

	public List<Vector2> advantage_points = new List<Vector2>();

	public float desiredRange = 1;
	public float inaccuracy = 0.15f;

	float delayT;
	public float delay = 0.1f;

	public void DoUpdate()
	{
		if (behaviors.Count == 0)
		{
			behaviors.Add(new MAI_ChaseMixupBehaviour(this));
		}

		delayT -= Time.deltaTime;
		if (delayT <= 0)
		{
			// Adding to the timer instead of resetting it keeps the average rate at one think per
			// delay, with each interval jittered by up to 15%.
			delayT += delay * Random.Range(0.85f, 1.15f);
			RegUpdate();
		}

		if (inaccuracy > 0)
		{
			for (int i = 0; i < output.Count; i++)
			{
				AI_ControlsDesire cd = output[i];
				if (cd.button_or_axis.Equals("L_X"))
				{
					// Only the L_X and L_Y stick axes get an offset of up to plus or minus
					// inaccuracy.
					cd.value += Random.Range(-inaccuracy, inaccuracy);
				}
				if (cd.button_or_axis.Equals("L_Y"))
				{
					cd.value += Random.Range(-inaccuracy, inaccuracy);
				}
			}
		}

		
	}
	
	void RegUpdate()
	{
		if (parent == null)
		{
			return;
		}
		output.Clear();

		if (parent.currentState == Fighter.State.LedgeGrab || parent.currentState == Fighter.State.Down)
        {
			// A is requested only when it is not already held, so a held press is released on the
			// next think and pressed again on the one after.
			if (!Controls.ButtonAtAll("A", parent.player))
			{
				output.Add(new AI_ControlsDesire("A", 1));
			}
		}
		else
		{
			if (Fighter.ALL_FIGHTERS != null)
			{
				// Insertion sort of living fighters by distance from parent, nearest first; parent
				// itself is included here and skipped later.
				List<Fighter> nearest = new List<Fighter>();
				foreach (Fighter f in Fighter.ALL_FIGHTERS)
				{
					if (!f.Dead())
					{
						bool inserted = false;
						for (int i = 0; i < nearest.Count; i++)
						{
							if (Vector2.Distance(parent.transform.position, nearest[i].transform.position) > Vector2.Distance(parent.transform.position, f.transform.position))
							{
								nearest.Insert(i, f);
								inserted = true;
								break;
							}
						}
						if (!inserted)
						{
							nearest.Add(f);
						}
					}
				}

				if (parent.CheckGround())
				{
					// Abilities are tried in the order added, each against targets nearest first;
					// the first non-empty output replaces the list and ends the think, with that
					// target as aggro.
					for (int i = 0; i < abilities.Count; i++)
					{
						for (int j = 0; j < nearest.Count; j++)
						{
							Fighter target = nearest[j];
							if (target != parent && target != null)
							{
								if (aggro == null)
								{
									aggro = target;
								}
								List<AI_ControlsDesire> abilityOutput = abilities[i].Output(parent, target);
								if (abilityOutput.Count > 0)
								{
									output = abilityOutput;
									aggro = target;
									return;
								}
							}
						}
					}
				}

				// Behaviours run only when no ability produced output, which includes every think
				// while parent is off the ground.
				if (output.Count == 0)
				{
					for (int i = 0; i < behaviors.Count; i++)
					{
						behaviors[i].DoUpdate(output);
					}
				}
			}
		}
	}

	public void Add(AI_AbilityUnderstanding ability)
	{
		abilities.Add(ability);
	}
}
