/*
 * Moves this pivot and its child camera to frame every fighter inside the stage bounds held by
 * LifeBox. It adds a distance-based zoom, decaying screen shake and a constant slow sway. While
 * FFF.PAUSE is set it switches to a free-look mode driven by whoever paused, which can orbit the
 * scene and cycle focus between fighters. Each unpaused frame records the current view, so pausing
 * starts from it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MainCameraPivot : MonoBehaviour
{
	public Camera cam;
	public static Color bgColor;
	public SpriteRenderer flash_layer;

	Vector3 camlocal = Vector3.zero;

	/// <summary>
	/// -1 means no fighter is focused and the paused view returns to the recorded position;
	/// otherwise this is an index into Fighter.ALL_FIGHTERS.
	/// </summary>
	int pause_focused = -1;
	Vector3 pause_main;
	float pause_maindist = -150;

	private void Awake()
	{
		bgColor = cam.backgroundColor;
		camlocal = cam.transform.localPosition;
		StartCoroutine(Wobble());
	}

	private void Update()
	{
		if (FFF.PAUSE)
		{
			PauseUpdate();
		}
        else
        {
			DoUpdate();
			pause_focused = -1;
			pause_main = transform.position;
			pause_maindist = -Mathf.Abs(cam.transform.localPosition.z);
		}

		// The flash sprite is kept 15 units in front of the pivot, unrotated, and shown only while
		// FFF.ScreenFroze() is true.
		flash_layer.transform.position = transform.position + new Vector3(0, 0, 15);
		flash_layer.transform.rotation = Quaternion.identity;
		flash_layer.enabled = FFF.ScreenFroze();
	}

	void PauseUpdate()
    {
		Vector3 pos = pause_main;
		float dist = pause_maindist;
		if (pause_focused >= 0)
		{
			pos = Fighter.ALL_FIGHTERS[pause_focused].transform.position;
			dist = -150;
		}
		// Unscaled time keeps the paused camera moving whatever the time scale; a focused fighter
		// is viewed from a fixed distance of 150.
		transform.position = Vector3.Lerp(transform.position, pos, Time.unscaledDeltaTime * 5);
		cam.transform.localPosition = Vector3.Lerp(cam.transform.localPosition, new Vector3(camlocal.x, camlocal.y, dist), Time.unscaledDeltaTime * 50);

		if (Controls.ButtonDown("LB", FFF.WHO_PAUSED))
		{
			pause_focused--;
			// Focus wraps around; with three fighters, LB from -1 gives -2 and then 1, while RB
			// from -1 gives 0.
			if (pause_focused < 0)
            {
				pause_focused += Fighter.ALL_FIGHTERS.Count;
            }
		}
		else if (Controls.ButtonDown("RB", FFF.WHO_PAUSED))
		{
			pause_focused++;
			if (pause_focused >= Fighter.ALL_FIGHTERS.Count)
			{
				pause_focused -= Fighter.ALL_FIGHTERS.Count;
			}
		}


		transform.Rotate(Vector3.up, Controls.LStick(FFF.WHO_PAUSED).x * Time.unscaledDeltaTime * 30);
		transform.Rotate(Vector3.right, Controls.LStick(FFF.WHO_PAUSED).y * Time.unscaledDeltaTime * 30);
	}

	void DoUpdate()
    {
		Vector2 maxpos = FindMaxFighterPos();
		Vector2 minpos = FindMinFighterPos();

		// ydist becomes the needed half-height of view: the larger of half the vertical spread and
		// half the horizontal spread divided by the aspect ratio. At 16:9 a 20 unit horizontal
		// spread gives 5.625, plus 3 units of margin, with 7 as the floor.
		Vector2 avg = (maxpos + minpos) / 2;

		float ydist = (maxpos.y - minpos.y) / 2f;
		float xdist = maxpos.x - minpos.x;
		xdist /= ((1f * Screen.width) / Screen.height);
		xdist /= 2f;

		if (ydist < xdist)
		{
			ydist = xdist;
		}

		ydist += 3f; //Give a bit more leeway

		if (ydist < 7)
        {
			ydist = 7;
        }

		//Now make sure the camera doesn't go outside the stage.
		float maxdistcam = LifeBox.DIMENSIONS.y / 2;
		float maxdistfromwidth = LifeBox.DIMENSIONS.x * 0.5625f / 2; //To accomodate screen sizes of 16:9 ratio (and taller)
		if (maxdistfromwidth < maxdistcam)
		{
			maxdistcam = maxdistfromwidth;
		}
		// The half-height is capped at the smaller of half the stage height and the half-height a
		// 16:9 view of the full stage width would need.
		ydist = Mathf.Clamp(ydist, 0, maxdistcam);

		Vector2 gotothis = avg + new Vector2(ydist * ((1f * Screen.width) / Screen.height), ydist);
		Vector2 gotothis2 = avg + new Vector2(-ydist * ((1f * Screen.width) / Screen.height), -ydist);


		Vector2 camRightTop = LifeBox.CAMCENTER + LifeBox.DIMENSIONS / 2;
		Vector2 camLeftBottom = LifeBox.CAMCENTER - LifeBox.DIMENSIONS / 2;

		// The view corners are compared with the stage rectangle around CAMCENTER, and any part
		// past the top-right or bottom-left is subtracted from the target center, pushing the view
		// back inside.
		Vector2 overshoot = gotothis - camRightTop;
		if (overshoot.x < 0)
        {
			overshoot.x = 0;
        }
		if (overshoot.y < 0)
		{
			overshoot.y = 0;
		}

		Vector2 overshoot2 = gotothis2 - camLeftBottom;
		if (overshoot2.x > 0)
		{
			overshoot2.x = 0;
		}
		if (overshoot2.y > 0)
		{
			overshoot2.y = 0;
		}

		avg -= overshoot;
		avg -= overshoot2;

		transform.position = Vector3.Lerp(transform.position, new Vector3(avg.x, avg.y, transform.position.z), Time.deltaTime * 7);

		// This is the distance at which the vertical field of view spans exactly ydist above and
		// below the center; with a 60 degree field, 8.625 gives about 14.9. campz ends up positive
		// and the camera sits at -campz.
		float campz = -Mathf.Abs(ydist / Mathf.Tan(Mathf.Deg2Rad * (cam.fieldOfView / 2)));

		if (campz < 0)
		{
			campz = Mathf.Abs(campz);
		}
		// Shake jitter is scaled by distance, so it looks the same size at any zoom.
		cam.transform.localPosition = Vector3.Lerp(cam.transform.localPosition, new Vector3(camlocal.x, camlocal.y, -campz) + (Vector3)(Random.insideUnitCircle * (_shake * campz * 0.07f)), Time.deltaTime * 10);

		// Shake falls by 2 per second, so a 0.5 shake fades within a quarter second.
		_shake -= Time.deltaTime * 2f;
		if (_shake < 0)
		{
			_shake = 0;
		}
	}

	#region Shake
	static float _shake;
	public static float shake
	{
		get { return _shake; }
		// The setter only raises the value, so a weaker shake never cuts short a stronger one
		// already running.
		set { if (value > _shake) { _shake = value; } }
	}
	#endregion
	Vector2 FindMaxFighterPos()
    {
		if (Fighter.ALL_FIGHTERS == null)
		{
			return Vector2.zero;
		}
		if (Fighter.ALL_FIGHTERS.Count == 0)
		{
			return Vector2.zero;
		}

		bool first = true;
		Vector2 maxpos = Vector2.zero;
		foreach (Fighter f in Fighter.ALL_FIGHTERS)
        {
			if (f == null)
			{
				continue;
			}
			// Dead or inactive fighters stay framed for 1.5 s. Only this method adds to timeDead,
			// and DoUpdate calls it before FindMinFighterPos, so both use the same count each
			// frame.
			if (f.Dead() || !f.gameObject.activeSelf)
			{
				f.timeDead += Time.deltaTime;
				if (f.timeDead > 1.5f)
                {
					continue;
				}
			}

			if (first || f.PosForCam().x > maxpos.x)
			{
				maxpos.x = f.PosForCam().x;
			}
			if (first || f.PosForCam().y > maxpos.y)
			{
				maxpos.y = f.PosForCam().y;
			}
			first = false;

		}
		// If every fighter is skipped, first stays true and zero is returned.
		return maxpos;
	}

	Vector2 FindMinFighterPos()
	{
		if (Fighter.ALL_FIGHTERS.Count == 0)
		{
			return Vector2.zero;
		}

		bool first = true;
		Vector2 minpos = Vector2.zero;
		foreach (Fighter f in Fighter.ALL_FIGHTERS)
		{
			if (f == null)
			{
				continue;
			}
			if (f.Dead() || !f.gameObject.activeSelf)
            {
				if (f.timeDead > 1.5f)
				{
					continue;
				}
			}

			if (first || f.PosForCam().x < minpos.x)
			{
				minpos.x = f.PosForCam().x;
			}
			if (first || f.PosForCam().y < minpos.y)
			{
				minpos.y = f.PosForCam().y;
			}
			first = false;

		}
		return minpos;
	}

    #region Wobble
	[SerializeField]
	float ymag = 4.5f;
	[SerializeField]
	float xmag = 2.5f;

	[SerializeField]
	float yspd = 0.4f;
	[SerializeField]
	float xspd = 0.2f;
	IEnumerator Wobble()
    {
		float xt = 0;
		float yt = 0;
        while (true)
        {
			yield return 1;
            if (!FFF.PAUSE)
            {
				// The pitch offset of half xmag biases the sway, so with xmag 2.5 pitch ranges
				// from -1.25 to 3.75 degrees while yaw swings by ymag each way.
				Quaternion q = Quaternion.Euler(new Vector3(Mathf.Sin(xt) * xmag + 0.5f * xmag, Mathf.Sin(yt) * ymag, 0));
				transform.localRotation = Quaternion.Lerp(transform.localRotation, q, Time.deltaTime * 30);
				xt += Time.deltaTime * xspd;
				yt += Time.deltaTime * yspd;
			}
        }
    }
	#endregion
}
