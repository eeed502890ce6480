/*
 * Slides the object one unit up-left from its start, restarting every second of level time.
 */
using UnityEngine;

public class LoopAroundEffect : MonoBehaviour
{
	Vector3 basepos;
	private void Awake()
	{
		basepos = transform.localPosition;
	}

	void Update()
	{
		transform.localPosition = basepos + new Vector3(-1, 1, 0) * ((Time.timeSinceLevelLoad * 1) % 1);
	}
}
