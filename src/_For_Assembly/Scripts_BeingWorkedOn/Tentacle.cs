/*
 * Draws a wavy line from `from` to `to` on the LineRenderer. Awake lays numverts points evenly
 * along the straight line; each Update pushes every point sideways, perpendicular to the line in
 * the XY plane, by a sine of stepped level time plus progress / period.
 */
using UnityEngine;
using System.Collections.Generic;

public class Tentacle : MonoBehaviour {

	public int numverts = 10;
	public float mag = 3f;
	public float period = 4f;
	public float sinspeed = 15f;
	public Vector3 from;
	public Vector3 to;

	private List<Vector3> verts;
	private LineRenderer lr;
	// Use this for initialization
	void Awake () {
		lr = GetComponent<LineRenderer> ();
		verts = new List<Vector3> ();
		if (numverts == 0) {
			return;
		}
		for (int a = 0; a < numverts; a++) {
			float progress = (float)a / (float)(numverts - 1);
			Vector3 pos = from + (to - from) * progress;
			verts.Add (pos);
		}

		lr.positionCount = numverts;
		lr.SetPositions (verts.ToArray());
	}
	
	// Update is called once per frame
	void Update () {
		Vector3 dif = Vector3.Cross (to - from, Vector3.forward);
		dif = dif.normalized;
		for (int a = 0; a < numverts; a++) {
			float progress = (float)a / (float)(numverts - 1);
			Vector3 pos = from + (to - from) * progress;
			// Amplitude grows with progress: with mag 3 the `from` end stays fixed and the last
			// vertex swings up to 3 units.
			float offset = Mathf.Sin (FTools.IncrementalRound (Time.timeSinceLevelLoad, 0.07f) * sinspeed + progress / period) * (mag * progress);
			pos += dif * offset;
			verts [a] = pos;
		}
		lr.SetPositions (verts.ToArray());
	}
}
