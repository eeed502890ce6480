/*
 * Rebuilds hover and click state each frame by testing every hand's finger position against the
 * collider.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class MenuButton : MonoBehaviour
{
	public GameObject highlight;
	[HideInInspector]
	public List<Hand> overlapping = new List<Hand>();
	bool highlighting;

	[HideInInspector]
	public List<Hand> clicking = new List<Hand>();
	public bool only_A = true;

	public UnityEvent onClick;
	Collider2D col;

	public bool click;
	private void Awake()
	{
		col = GetComponent<Collider2D>();
	}
	void Update()
	{
		highlighting = false;
		overlapping.Clear();
		clicking.Clear();
		click = false;
		foreach (Hand h in Hand.allHands)
		{
			if (col.OverlapPoint(h.Finger().transform.position))
			{
				overlapping.Add(h);
				highlighting = true;
				// Each overlapping hand whose Click returns true is recorded and fires onClick, so
				// two hands clicking in one frame invoke it twice.
				if (h.Click(only_A))
				{
					click = true;
					clicking.Add(h);
					if (onClick != null)
					{
						onClick.Invoke();
					}
				}
			}
		}
		// The highlight object is optional.
		if (highlight != null)
		{
			highlight.SetActive(highlighting);
		}
	}
}
