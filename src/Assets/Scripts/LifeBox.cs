/*
 * Holds the stage's kill box, taken from this object's BoxCollider2D, in static fields that other
 * code such as the camera reads. When a fighter's collider leaves the trigger while still inside
 * the inner 80% of the box, nothing happens. Otherwise the fighter is killed, a death effect is
 * aimed back toward the stage, and a respawn coroutine runs if that player has lives left.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LifeBox : MonoBehaviour
{
	public static LifeBox inst;
	public static Vector2 CENTER;
	public static Vector2 DIMENSIONS;
	/// <summary>
	/// Unlike CENTER, this is the transform position alone, without the collider offset.
	/// </summary>
	public static Vector2 CAMCENTER;

	private void Awake()
	{
		inst = this;
		DIMENSIONS = GetComponent<BoxCollider2D>().size;
		CENTER = (Vector2)transform.position + GetComponent<BoxCollider2D>().offset;
		CAMCENTER = transform.position;
	}

    /// <summary>
    /// Inner box covering 80% of each dimension; exits that happen while inside it are ignored.
    /// </summary>
    private bool WellWithinBounds(Vector2 pos)
    {
		if (pos.x < CENTER.x + DIMENSIONS.x * 0.4f && pos.x > CENTER.x - DIMENSIONS.x * 0.4f && pos.y < CENTER.y + DIMENSIONS.y*0.4f && pos.y > CENTER.y - DIMENSIONS.y * 0.4f)
		{
			return true;
		}
		return false;
	}

	private bool WithinBounds(Vector2 pos)
    {
		if (pos.x < CENTER.x + DIMENSIONS.x*0.5f && pos.x > CENTER.x - DIMENSIONS.x * 0.5f && pos.y < CENTER.y + DIMENSIONS.y * 0.5f && pos.y > CENTER.y - DIMENSIONS.y * 0.5f)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Moves the position 1.5 units toward CENTER before the check, so only fighters well past the
	/// edge count as out.
	/// </summary>
	private bool DefinitelyOutOfBounds(Fighter f)
    {
		Vector2 pos = f.transform.position;
		pos = Vector2.MoveTowards(pos, CENTER, 1.5f);
		return !WithinBounds(pos);
	}
    #region Death
    void OnTriggerExit2D(Collider2D col)
    {
        if (col.GetComponent<Fighter>() != null)
        {
            Fighter f = col.GetComponent<Fighter>();
            if (f.gameObject.activeSelf)
            {
                if (WellWithinBounds(f.transform.position))
                {
                    return;
                }

                GameObject die = Instantiate(Resources.Load<GameObject>("Effects/Die"), f.transform.position, Quaternion.identity);
                die.transform.forward = new Vector3(0, 0, 1);
                Vector3 dir = Vector3.zero;
                // Each edge within one unit of the fighter adds a component pointing back inward;
                // leaving past the top-right corner gives (-1, -1, 0).
                if (f.transform.position.x + 1f > (CENTER + (DIMENSIONS / 2)).x)
                {
                    dir += new Vector3(-1, 0, 0);
                }
                if (f.transform.position.y + 1f > (CENTER + (DIMENSIONS / 2)).y)
                {
                    dir += new Vector3(0, -1, 0);
                }
                if (f.transform.position.x - 1f < (CENTER - (DIMENSIONS / 2)).x)
                {
                    dir += new Vector3(1, 0, 0);
                }
                if (f.transform.position.y - 1f < (CENTER - (DIMENSIONS / 2)).y)
                {
                    dir += new Vector3(0, 1, 0);
                }
                if (dir != Vector3.zero)
                {
                    die.transform.forward = dir;
                }

                print(dir);

                f.Die();
                StartCoroutine(Respawn(f));
                FTools.PlaySound("die0", 0.4f);
                MainCameraPivot.shake = 0.5f;
            }
        }
    }
	IEnumerator Respawn(Fighter f)
    {
		// With no lives left the fighter is not respawned.
		if (FFF.lives[f.player] <= 0)
		{
			yield break;
		}
		yield return new WaitForSeconds(2);
		// After two seconds the fighter reappears at height 0 with x random in [-2, 2].
		f.transform.position = Vector3.zero + new Vector3(Random.Range(-2f, 2f), 0, 0);
		f.gameObject.SetActive(true);
		f.Spawn();
		FTools.PlaySound("respawn0", 0.4f);
	}
    #endregion
}
