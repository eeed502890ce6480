/*
 * Speed grows linearly from launch: defaults give 4 units/s, then 9 after one second, always
 * facing direction.
 */
using UnityEngine;

public class Missile : MonoBehaviour
{
	public Vector2 direction;
	public float initialSpeed = 4;
	public float acc = 5f;
	Rigidbody2D rig;
	float t;
	private void Awake()
	{
		rig = GetComponent<Rigidbody2D>();
	}

	private void Update()
	{
		t += Time.deltaTime;
		rig.velocity = direction.normalized * (initialSpeed + acc * t);
		transform.right = direction;
	}
}
