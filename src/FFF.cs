/*
 * Runs the match flow as a persistent singleton whose static fields (per-player lives, match
 * timer, pause and win flags) other code reads. DoStart keeps one live instance across scene loads
 * and, when FIGHT is set, starts FightRtn, which sets lives and timer from CharSelect, plays the
 * ready/fight cues, then each frame counts down and polls Start for pausing. A match ends when the
 * timer runs out or when Death leaves one active player with lives; both paths reach WinRtn, which
 * shows the winner and loads character select.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class FFF : MonoBehaviour {
	public static float RESPAWN_INVINCIBILITY_TIME = 3.5f;
	public static float PREMATCH_TIME = 1f;

	public static bool FIGHT = false;
	public static bool PREMATCH = false;
	public static string[] charNames;

	public static List<string> tags = null;

	/// <summary>
	/// Indexed by player number 1–4 so f.player indexes directly; slot 0 is unused.
	/// </summary>
	public static int[] lives = new int[]{ -1, 4, 4, 4, 4 };

	public static float match_timer = -1;

	public static FFF inst;

	public static bool use_timer = false;

	public static bool PAUSE = false;
	public static int WHO_PAUSED = -1;

	public static bool RECORD_DEATH_GIFS = true;

	public static bool WIN = false;

	private static float freezeTimer;

	void Awake()
	{
		// The null check lets the 12 empty tags survive when later instances awake.
		if (tags == null) {
			tags = new List<string> ();
			for (int i = 0; i < 12; i++) {
				tags.Add ("");
			}
		}
	}

	void Start()
	{
		PAUSE = false;
		DoStart ();
	}

	public static void OnSceneLoad()
	{
		if (inst != null) {
			inst.DoStart ();
		}
	}

	void DoStart()
	{
		// An older instance that is still active wins and this duplicate is destroyed; an inactive
		// one is replaced.
		if (inst != null && inst != this && inst.gameObject.activeInHierarchy) {
			Destroy (gameObject);
		} else {
			inst = this;
			DontDestroyOnLoad (gameObject);
			FTools.Create ("StageNodeMap");
			if (!FIGHT)
				PREMATCH = false;
			if (FIGHT) {
				StartCoroutine (FightRtn ());
				// Cleared so a later DoStart from OnSceneLoad does not launch a second match
				// routine.
				FIGHT = false;
			}
		}
	}

	IEnumerator FightRtn()
	{
        ResetControllers.DONTRESET = true;
        PAUSE = false;
		lives = new int[]{ -1, CharSelect.stocks, CharSelect.stocks, CharSelect.stocks, CharSelect.stocks };
		if(CharSelect.time <= 0)
		{
			use_timer = false;
		}
		else
		{
			use_timer = true;
			// Scaled by 60 into seconds, e.g. time 3 gives 180.
			match_timer = 60*CharSelect.time;
		}
		PREMATCH = true;
		while (LoadingScreen.StillLoading ())
			yield return 1;
		yield return new WaitForSeconds (0.2f);
		FTools.PlaySound ("Voice/Ready", 0.4f);
		yield return new WaitForSeconds (PREMATCH_TIME);
		FTools.PlaySound ("Voice/Fight", 0.4f);
		PREMATCH = false;
		while (true) {
			match_timer -= Time.deltaTime;
			if (Input.GetKey ("-"))
				match_timer -= Time.deltaTime * 100;
			if (match_timer <= 0 && use_timer) {
				MainCameraPivot.shake = 2f;
				ScreenFreeze (0.1f);
				// The winner has the most lives, then the least damage; equal lives and damage
				// with the current leader set chosenP to -1, e.g. two fighters with 2 lives and 50
				// damage, unless a later fighter has less damage.
				int maxLives = -1;
				float minDamage = 10000;
				Fighter chosen = null;
				int chosenP = -1;
				for(int i = 0; i < Fighter.ALL_FIGHTERS.Count; i++)
				{
					Fighter f = Fighter.ALL_FIGHTERS[i];
					if(lives[f.player] > maxLives)
					{
						chosen = f;
						chosenP = f.player;
						maxLives = lives[f.player];
						minDamage = chosen.damage;
					}
					else if(lives[f.player] == maxLives)
					{
						if(minDamage > f.damage)
						{
							chosenP = f.player;
							minDamage = f.damage;
							chosen = f;
							maxLives = lives[f.player];
						}
						else if(minDamage == f.damage)
						{
							chosenP = -1;
						}
					}
				}
				inst.StartCoroutine (inst.WinRtn (chosenP));
				break;
			}
			// A scene load in progress ends this routine.
			if (LoadingScreen.StillLoading ())
				break;
			yield return 1;
			// The first player to release Start owns the pause until releasing Start again or
			// PAUSE is cleared elsewhere; the break limits pausing to one player per frame.
			for (int i = 1; i <= 4; i++)
				if (Controls.ButtonUp ("Start", i)) {
                        FTools.PlaySound("pause", 0.4f);
                        PAUSE = true;
					WHO_PAUSED = i;
					yield return 1;
					while (!Controls.ButtonUp ("Start", i) && PAUSE) {
						yield return 1;
						if (Controls.ButtonHold ("LB", i) && Controls.ButtonHold ("RB", i) && Controls.ButtonHold ("A", i) && Controls.ButtonHold ("Start", i)) {
							FTools.PlaySound ("pulse", 0.4f);
							LoadingScreen.LoadScene ("CharacterSelect");
							PAUSE = false;
							yield break;
						}
					}
                        FTools.PlaySound("unpause", 0.4f);
                        PAUSE = false;
					WHO_PAUSED = -1;
					break;
				}
		}
	}

	public static void Death(Fighter f)
	{
		if (RECORD_DEATH_GIFS) {
			inst.Invoke ("SaveGif", 0.5f);
		}
		// Lives drop before CheckForWin so the fallen player's new count is seen.
		lives [f.player]--;
		CheckForWin (f);
	}

	public void SaveGif()
	{
		GifRecorder.inst.Save ();
	}

	public IEnumerator WinRtn(int winner)
	{
		WIN = true;
		PAUSE = false;
		MusicPlayer.Silence ();
		FTools.PlaySound ("die1", 0.4f);
		FTools.PlaySound ("Voice/Game", 0.4f);
		string winnerText = "//////////////";
		// Only a positive slot within charNames gets a name; otherwise the placeholder text is
		// shown.
		if (winner > 0 && charNames != null && charNames.Length > winner)
		{
			winnerText = "P" + winner + " " + charNames[winner];
		}

		WinnerText.inst.StartCoroutine (WinnerText.inst.DoWin (winnerText));
		yield return new WaitForSeconds (2.0f);
		LoadingScreen.LoadScene ("CharacterSelect");
	}

	public static void CheckForWin(Fighter f)
	{
		if (WIN)
			return;
		int survivor = -1;
		for(int i = 1; i < lives.Length; i++)
		{
			// Returns as soon as a second active player with lives appears, so the win only fires
			// with exactly one survivor.
			if(JoystickManager.PlayerActive(i) && lives[i] > 0)
			{
				if (survivor != -1)
					return;
				else
					survivor = i;
			}
		}
		if(survivor != -1) {
			GameObject bigDie = FTools.Create("Effects/BigDie");
			bigDie.transform.position = f.transform.position;
			// Points the effect from its position toward the world origin.
			bigDie.transform.forward = -bigDie.transform.position;
			MainCameraPivot.shake = 2f;
			ScreenFreeze (0.1f);
			inst.StartCoroutine (inst.WinRtn (survivor));
		}
	}

	void Update()
	{

		if (SceneManager.GetActiveScene().name.Equals("NetConnect")) {
			Cursor.visible = true;
			Cursor.lockState = CursorLockMode.None;
		} else {

			Cursor.visible = false;
			Cursor.lockState = CursorLockMode.Locked;
		}
		if (Input.GetKey (KeyCode.LeftShift) && Input.GetKey ("n") && Input.GetKey ("p") && !LoadingScreen.StillLoading ()) {
			LoadingScreen.LoadScene ("NetConnect");
		}
		// During a freeze ScreenFreeze's zero time scale and grey background are kept; afterwards
		// PAUSE decides the scale.
		if (Time.realtimeSinceStartup >= freezeTimer) {
			if (PAUSE)
				Time.timeScale = 0;
			else
				Time.timeScale = 1;
			Camera.main.backgroundColor = MainCameraPivot.bgColor;
		}
		if (LoadingScreen.StillLoading())
		{
			PAUSE = false;
		}


	}

	public static void ScreenFreeze(float time)
	{
		// Real time is used because scaled time stops advancing at a time scale of zero.
		freezeTimer = Time.realtimeSinceStartup + time;
		Time.timeScale = 0;
		Camera.main.backgroundColor = new Color(.5f, .5f, .5f, 1);
	}

	public static bool ScreenFroze()
	{
		return freezeTimer > Time.realtimeSinceStartup;
	}
}
