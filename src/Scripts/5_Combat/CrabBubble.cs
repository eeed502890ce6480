/*
 * Pools bubble objects: GetBubble reuses a bubble from a shared static list or creates one, and
 * each bubble drifts upward with a wobble until its timer runs out. Pop shows the matching pop
 * sprite, returns the bubble to the list unless dontAddToList is set, and deactivates it, while
 * OnEnable and OnDisable reset its state for reuse.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CrabBubble : MonoBehaviour
{
	public Vector2 velocity = Vector2.zero;
	public bool dontAddToList = false;

	SpriteRenderer sr;
	static List<CrabBubble> available = new List<CrabBubble>();
	public Sprite[] bubbles;
	/// <summary>
	/// Indexes both bubbles and pops, so pops needs at least as many entries as bubbles.
	/// </summary>
	int spriteIndex;
	public Sprite[] pops;
	float timer = 5f;
	public LayerMask poptest;
	private bool popped = false;

    float wobbleOffset;
	void Awake()
	{
		sr = GetComponent<SpriteRenderer>();
	}

	void OnEnable()
	{
		spriteIndex = Random.Range(0, bubbles.Length);
		sr.sprite = bubbles[spriteIndex];
		popped = false;
        wobbleOffset = Random.Range(0f, 100f);
		timer = 6f;
		transform.localScale = Vector3.one;
        popped = false;
        GetComponent<Hit>().ResetTimer();
        GetComponent<Hit>().ResetHits();
	}
	void OnDisable()
	{
        transform.localScale = Vector3.one;
        popped = false;
        GetComponent<Hit>().ResetTimer();
        GetComponent<Hit>().ResetHits();
    }



	void Update()
	{
		if(popped)
		{
			return;
		}
		
		timer -= Time.deltaTime;
		if(timer <= 0f)
		{
			StartCoroutine(Pop());
			// Keeps Update from starting Pop again on later frames.
			popped = true;
		}
		else
		{
			// Floatign up, and going in whatever speed it goes.
			transform.position += new Vector3(Mathf.Sin(Time.timeSinceLevelLoad * 6f + wobbleOffset) * 0.3f, 1f, 0f) * Time.deltaTime;
			transform.position += (Vector3)velocity * Time.deltaTime;
			// A velocity of length 4 decays to zero in 2 seconds.
			velocity = Vector2.MoveTowards(velocity, Vector2.zero, Time.deltaTime * 2f);
		}
	}

	IEnumerator Pop()
	{
		sr.sprite = pops[spriteIndex];
		yield return new WaitForSeconds(0.05f);
		if(!dontAddToList)
		{
			available.Add(this);
		}
		gameObject.SetActive(false);
	}

	public static CrabBubble GetBubble()
	{
		// Destroyed bubbles compare equal to null and are dropped from the front.
		while(available.Count > 0 && available[0] == null)
		{
			available.RemoveAt(0);
		}
		if(available.Count == 0)
		{
			return FTools.Create("Effects/CrabBubble").GetComponent<CrabBubble>();
		}
		CrabBubble bubble = available[0];
		available.RemoveAt(0);
		bubble.gameObject.SetActive(true);
		return bubble;
	}
}
