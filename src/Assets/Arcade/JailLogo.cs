/*
 * Plays a timed intro: a random caption shows briefly while a logo pops in, child particles
 * freeze, and the camera shakes with rising force before the title appears and this object
 * deactivates itself. Start runs both coroutines side by side, and Update grows the logo toward
 * double size.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.UI;

public class JailLogo : MonoBehaviour {
	public GameObject logoObject;
	public GameObject titleObject;
	public TextMesh myText;
	public List<string> textStrings;
	public float timeToText = 1.5f;
			
	private void Awake () {
		logoObject.SetActive(false);
		titleObject.SetActive(false);
		myText.text = "";
		FFF.WIN = false;
	}
	private void Start () {
		StartCoroutine(ShowLogo());
		StartCoroutine(ShowText());
	}
	IEnumerator ShowText () {
		// Needs a non-empty list; integer Random.Range excludes Count.
		myText.text = textStrings[Random.Range(0, textStrings.Count)];
		yield return new WaitForSeconds(timeToText);

		myText.text = "";
	}
	public float time = 3f;
	public float endTime = 1f;
	IEnumerator ShowLogo () {
		yield return new WaitForSeconds(time);
		myText.text = "";
		logoObject.transform.localScale = Vector3.zero;
		logoObject.SetActive(true);
		yield return new WaitForSeconds(endTime);
		// Total shake budget; the 0.07 s pause below leaves about 0.58 s.
		float t = 0.65f;
		foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>()) {
			ParticleSystem.MainModule main = ps.main;
			main.simulationSpeed = 0f;
		}
		float tm = 0.07f;
		yield return new WaitForSeconds(tm);
		t -= tm;
		float tt = 0.02f;
		Vector3 v = Random.insideUnitCircle.normalized * 0.8f;
		float j = 0f;
		Vector3 cv = cam.transform.position;
		float jt = 0.12f;
		do {
			j += Time.deltaTime;
			yield return null;
			jt -= Time.deltaTime;
			tt -= Time.deltaTime;
			if (tt <= 0f) {
				v += (Vector3)Random.insideUnitCircle.normalized * 0.4f;
				v = v.normalized * 0.6f;
				// Offset grows with elapsed time j: at j = 0.1 the length is 0.6 × 1.0, putting
				// the camera 0.6 × 0.1 / 0.06 = 1 unit from its start.
				v *= 0.5f + j*5f;
				// jt shrinks each frame, so shakes come ever sooner and, once jt is negative, fire
				// every frame.
				tt += jt;
				foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>()) {
					ParticleSystem.MainModule main = ps.main;
					main.simulationSpeed = Random.Range(0f, 0.1f);
				}
				cam.transform.position = cv + v * j / 0.06f;
				cam.transform.Rotate(Random.insideUnitSphere);
			}
			t -= Time.deltaTime;
		} while (t >= 0f);
		titleObject.SetActive(true);
		gameObject.SetActive(false);
	}

	// Update is called once per frame
	void Update () {
		logoObject.transform.localScale = Vector3.Lerp(logoObject.transform.localScale, Vector3.one*2f, Time.deltaTime*30f);
	}
	public Camera cam;
}
