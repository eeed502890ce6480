/*
 * Each LateUpdate, after all Update calls, copies the parent renderer's sprite and flip flags so
 * this renderer mirrors it.
 */
using UnityEngine;

public class MatchParentSprite : MonoBehaviour
{
	SpriteRenderer sr;
	SpriteRenderer parent;
	private void Start()
	{
		sr = GetComponent<SpriteRenderer>();
		parent = transform.parent.GetComponent<SpriteRenderer>();
	}

	private void LateUpdate()
	{
		sr.sprite = parent.sprite;
		sr.flipX = parent.flipX;
		sr.flipY = parent.flipY;
	}
}
