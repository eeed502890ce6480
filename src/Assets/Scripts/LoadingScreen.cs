/*
 * Slides a persistent overlay over the view during scene loads. Static LoadScene and StillLoading
 * forward to the last-awakened instance, or do nothing and return false when none exists. The
 * coroutine sets the loading flag, waits, loads asynchronously, calls FFF.OnSceneLoad, waits
 * again, then clears the flag, while Update eases the overlay to the center or off to the right.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI;

public class LoadingScreen : MonoBehaviour
{
	public static LoadingScreen inst;
	public GameObject screen;

	bool loading;

	private void Awake()
	{
		inst = this;
		// Begins three screen widths to the right, out of view.
		screen.transform.localPosition = new Vector3(Screen.width * 3, 0, 0);
		DontDestroyOnLoad(gameObject);
	}

	private void Update()
	{
		Vector3 goto_pos = Vector3.zero;
		float spd = 15;
		if (!loading)
		{
			goto_pos = new Vector3(Screen.width * 1.2f, 0, 0);
			spd = 2;
		}
		screen.transform.localPosition = Vector3.Lerp(screen.transform.localPosition, goto_pos, Time.deltaTime * spd);
	}

	public void LoadSceneLocal(string name)
    {
		StartCoroutine(LoadSceneRtn(name));
    }

	public static void LoadScene(string name)
    {
		if (inst == null)
		{
			return;
		}
		inst.LoadSceneLocal(name);
    }

	public static bool StillLoading()
	{
		if (inst == null)
        {
			return false;
        }
		return inst.StillLoadingLocal();
	}

	public bool StillLoadingLocal()
    {
		return loading;
    }

	IEnumerator LoadSceneRtn(string name)
    {
		loading = true;
		yield return new WaitForSeconds(0.7f);
		AsyncOperation ao = SceneManager.LoadSceneAsync(name);
		while (!ao.isDone)
        {
			yield return 1;
        }
		FFF.OnSceneLoad();
		yield return new WaitForSeconds(0.25f);
		loading = false;
	}
}
