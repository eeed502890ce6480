using UnityEngine;

public class HopAround : MonoBehaviour { // Saves a lot of tediaus sets of code for visually appealing graphics in menus/loading screens
	private Vector3 home;
	public float speed = 10;
	public float xMag = 0.35f;
	public float yMag = 0.6f;
	float t;
	void Start () {
		home = transform.localPosition;
		// A random phase and a ±10% speed keep copies from moving in sync.
		t = Random.Range(0f, 100f);
		speed *= Random.Range(0.9f,1.1f);
	}
	float screenScale;
	void LateUpdate () {
		screenScale = Screen.width/100f;
		// The offset scales with screen width: at 1920 wide, xMag 0.35 gives 6.72. Abs keeps y at
		// or above home.
		transform.localPosition = home + new Vector3(Mathf.Sin(t)*xMag*screenScale, Mathf.Abs(Mathf.Cos(t))*yMag*screenScale, 0);
		t += Time.deltaTime*speed;
	}

	public Vector3 Home () {
		return home;
	}
	public void MoveHome (Vector3 v) {
		home = v;
	}
}
