/*
 * Lets a fighter grab the ledge while touching its trigger and holds at most one grabbing fighter.
 * A short ignore list keeps a fighter from regrabbing right away. Update releases the grab once
 * the fighter's grabbed field points elsewhere, and it counts the ignore timers down.
 */
using UnityEngine;
using System.Collections.Generic;

public class Ledge : MonoBehaviour
{
	public static List<Ledge> allLedges;
	private Fighter grabbing;
	private readonly float range = 2f;
	public bool rightSide;
	/// <summary>
	/// ignores and ignoretimers are parallel lists, always added to and removed from together.
	/// </summary>
	private List<Fighter> ignores = new List<Fighter>();
	private List<float> ignoretimers = new List<float>();
	
	void Awake()
	{
		allLedges = new List<Ledge>();
	}
	
	void Start()
	{
		allLedges.Add(this);
	}
	
	void Update()
	{
		if(grabbing != null && grabbing.grabbed != this)
		{
			DeGrab();
		}
		for(int i = 0; i < ignores.Count; i++)
		{
			ignoretimers[i] -= Time.deltaTime;
			if(ignoretimers[i] <= 0)
			{
				ignoretimers.RemoveAt(i);
				ignores.RemoveAt(i);
				i--;
				continue;
			}
		}
	}
	
	void OnTriggerStay2D(Collider2D col)
	{
		if(grabbing == null)
		{
			Fighter f = col.GetComponent<Fighter>();
			if(f == null)
			{
				return;
			}
			if(ignores.Contains(f))
			{
				return;
			}
			bool canGrab = false;
			// The fighter counts as facing the ledge when flipX matches its being left of the
			// ledge, or when its stick is pushed past 0.7 toward the ledge.
			if(f.Sprite().flipX == f.transform.position.x < transform.position.x)
			{
				canGrab = true;
			}
			
			if(Controls.LStick(f.player).x > 0.7f && f.transform.position.x < transform.position.x)
			{
				canGrab = true;
			}
			
			if(Controls.LStick(f.player).x < -0.7f && f.transform.position.x > transform.position.x)
			{
				canGrab = true;
			}
			
			// A grab also needs the Ass point more than 0.3 below the ledge and no upward
			// velocity.
			if(canGrab && f.Ass().y + .3f < transform.position.y && f.Rig().velocity.y <= 0)
			{
				if(f.TryGrab(this))
				{
					ignores.Add(f);
					ignoretimers.Add(3f);
					grabbing = f;
				}
			}
		}
	}
	
	void OnTriggerExit2D(Collider2D col)
	{
		Fighter f = col.GetComponent<Fighter>();
		if(f == null)
		{
			return;
		}
		if(ignores.Contains(f))
		{
			int index = ignores.IndexOf(f);
			ignores.RemoveAt(index);
			ignoretimers.RemoveAt(index);
		}
	}
	
	public void DeGrab()
	{
		grabbing = null;
	}
}
