/*
 * Spawns flickering copies of this text as a fire glow. Every time_betweem seconds a coroutine
 * takes a TextMesh from the pool or clones this object, removing the clone's TextFireGlow so
 * copies never spawn more. Each copy gets a random tilt and colour, slides across the source over
 * time_per seconds, then returns to the pool.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TextFireGlow : MonoBehaviour {
	public float time_betweem = 0.2f;
	public float radius = 3f;
	public float rotate;
	public float time_per = 0.6f;
	public Color[] colors;

	List<TextMesh> available = new List<TextMesh>();
	void Start () {
		StartCoroutine (Rtn ());
	}

	IEnumerator Rtn () {
		while (true) {
			yield return new WaitForSeconds (time_betweem);
			StartCoroutine (NewGlowRtn ());
		}
	}

	IEnumerator NewGlowRtn () {
		TextMesh tm;
		if (available.Count > 0) {
			tm = available [0];
			available.RemoveAt (0);
		} else {
			tm = Instantiate (gameObject).GetComponent<TextMesh> ();
			Destroy (tm.GetComponent<TextFireGlow> ());
		}
		tm.transform.localRotation = transform.localRotation;
		tm.transform.Rotate (Vector3.forward * Random.Range (-rotate, rotate));
		tm.color = colors [Random.Range (0, colors.Length)];

		Color col = tm.color;
		FTools.SetAlpha(tm, 0f);
		tm.gameObject.SetActive (true);
		Vector3 dif = (Vector3)Random.insideUnitCircle.normalized * radius + new Vector3 (Random.Range (-radius * 12f, radius * 12f), 0f, 0f);
		Vector3 pos = transform.position + new Vector3 (0f, 0f, 0.5f);
		tm.transform.position = pos + -dif;
		float total = time_per;
		float timer = 0f;
		while (timer < total) {
			yield return 1;
			timer += Time.deltaTime;
			float progress = timer / total;

			tm.transform.position = Vector3.Lerp (pos - dif, pos + dif, progress);
			// Alpha forms a triangle over the lifetime: progress 0.25 maps to 0.5, so the copy is
			// invisible at both ends and reaches the colour's full alpha halfway.
			progress = (progress - 0.5f) * 2;
			progress = Mathf.Abs (progress);
			FTools.SetAlpha(tm, (1f - progress) * col.a);
		}
		tm.gameObject.SetActive (false);
		available.Add (tm);
	}
}
