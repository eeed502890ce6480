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
	int i;
	public Sprite[] pops;
	float timer = 5f;
	public LayerMask poptest;
	private bool popped = false;

    float d;
	void Awake()
	{
		sr = GetComponent<SpriteRenderer>();
	}

	void OnEnable()
	{
		i = Random.Range(0, bubbles.Length);
		sr.sprite = bubbles[i];
		popped = false;
        d = Random.Range(0f, 100f);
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
			popped = true;
		}
		else
		{
			// Floatign up, and going in whatever speed it goes.
			transform.position += new Vector3(Mathf.Sin(Time.timeSinceLevelLoad * 6f + d) * 0.3f, 1f, 0f) * Time.deltaTime;
			transform.position += (Vector3)velocity * Time.deltaTime;
			velocity = Vector2.MoveTowards(velocity, Vector2.zero, Time.deltaTime * 2f);
		}
	}

	IEnumerator Pop()
	{
		sr.sprite = pops[i];
		yield return new WaitForSeconds(0.05f);
		if(!dontAddToList)
		{
			available.Add(this);
		}
		gameObject.SetActive(false);
	}

	public static CrabBubble GetBubble()
	{
		while(available.Count > 0 && available[0] == null)
		{
			available.RemoveAt(0);
		}
		if(available.Count == 0)
		{
			return FTools.Create("Effects/CrabBubble").GetComponent<CrabBubble>();
		}
		CrabBubble o = available[0];
		available.RemoveAt(0);
		o.gameObject.SetActive(true);
		return o;
	}
}
