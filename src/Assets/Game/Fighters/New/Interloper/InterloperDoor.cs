/*
 * Exposes its AnimSet through a static instance that Start sets.
 */
using UnityEngine;

public class InterloperDoor : MonoBehaviour {

	public static InterloperDoor inst;
	AnimSet anim;
	public AnimSet Anim () {
		return anim;
	}
	void Awake () {
		anim = GetComponent<AnimSet>();
	}
	void Start () {
		inst = this;
	}

}
