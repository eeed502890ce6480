using UnityEngine;
using UnityEngine.UI;

/* Small helpers shared by the whole game. */
public static class FTools
{
	/* Instantiates the prefab at Resources/<path>.  */
	public static GameObject Create(string path)
	{
		return Object.Instantiate(Resources.Load<GameObject>(path));
	}

	public static AudioClip GetClip(string name)
	{
		return Resources.Load<AudioClip>(name);
	}

	public static AudioSource PlaySound(string name, float volume = 1f)
	{
		return PlaySound(GetClip(name), volume);
	}

	/* Plays the clip on a new AudioSource, whose object is removed once the clip is over (callers may lower the pitch to 0.5).  */
	public static AudioSource PlaySound(AudioClip clip, float volume = 1f)
	{
		GameObject go = new GameObject("Sound");
		AudioSource a = go.AddComponent<AudioSource>();
		a.clip = clip;
		a.volume = volume;
		a.Play();
		Object.Destroy(go, clip.length * 2f);
		return a;
	}

	/* Layers a fighter stands on.  */
	public static int StageMask()
	{
		return LayerMask.GetMask("Stage", "PassableStage");
	}

	public static float FloatMoveToward(float current, float target, float maxDelta)
	{
		if (current < target)
		{
			return Mathf.Min(current + maxDelta, target);
		}
		return Mathf.Max(current - maxDelta, target);
	}

	public static bool BadVector3(Vector3 v)
	{
		return float.IsNaN(v.x) || float.IsNaN(v.y) || float.IsNaN(v.z) || float.IsInfinity(v.x) || float.IsInfinity(v.y) || float.IsInfinity(v.z);
	}

	public static Vector2 Project(Vector2 v, Vector2 onNormal)
	{
		float sq = Vector2.Dot(onNormal, onNormal);
		if (sq == 0f)
		{
			return Vector2.zero;
		}
		return onNormal * (Vector2.Dot(v, onNormal) / sq);
	}

	/* "#rrggbb" or "#rrggbbaa".  */
	public static Color ColorFromHex(string hex)
	{
		hex = hex.TrimStart('#');
		return new Color(HexByte(hex, 0), HexByte(hex, 2), HexByte(hex, 4), hex.Length >= 8 ? HexByte(hex, 6) : 1f);
	}

	static float HexByte(string hex, int i)
	{
		return System.Convert.ToInt32(hex.Substring(i, 2), 16) / 255f;
	}

	public static void SetAlpha(this Graphic g, float a)
	{
		Color c = g.color;
		c.a = a;
		g.color = c;
	}

	public static void SetAlpha(TextMesh t, float a)
	{
		Color c = t.color;
		c.a = a;
		t.color = c;
	}

	public static void MoveAlphaToward(this Graphic g, float target, float maxDelta)
	{
		SetAlpha(g, FloatMoveToward(g.color.a, target, maxDelta));
	}

	/* The first T on t or one of its parents.  */
	public static T GetComponentInParents<T>(Transform t) where T : Component
	{
		for (; t != null; t = t.parent)
		{
			T c = t.GetComponent<T>();
			if (c != null)
			{
				return c;
			}
		}
		return null;
	}

	/* value rounded to a multiple of increment.  */
	public static float IncrementalRound(float value, float increment)
	{
		return Mathf.RoundToInt(value / increment) * increment;
	}

	/* Signed angle turning from one vector to the other (counterclockwise positive), in radians unless degrees.  */
	public static float AngleFromTo(Vector2 from, Vector2 to, bool degrees)
	{
		float a = (float)System.Math.Atan2(from.x * to.y - from.y * to.x, Vector2.Dot(from, to));
		return degrees ? a / Mathf.Deg2Rad : a;
	}
}
