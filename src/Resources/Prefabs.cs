// The project's prefabs, in their plainest working form, registered by path for Resources.Load / FTools.Create.
using UnityEngine;

public static class PrefabBuilder
{
	public static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	public static BoxCollider2D Box(GameObject go, Vector2 size, bool trigger)
	{
		BoxCollider2D box = go.AddComponent<BoxCollider2D>();
		box.size = size;
		box.isTrigger = trigger;
		return box;
	}

	public static Rigidbody2D Body(GameObject go, float gravityScale, bool kinematic = false)
	{
		Rigidbody2D rig = go.AddComponent<Rigidbody2D>();
		rig.gravityScale = gravityScale;
		rig.isKinematic = kinematic;
		return rig;
	}

	public static Hit HitBox(GameObject go, Vector2 size)
	{
		Box(go, size, true);
		return go.AddComponent<Hit>();
	}
}
