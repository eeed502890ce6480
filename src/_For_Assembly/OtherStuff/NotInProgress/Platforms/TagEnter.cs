/*
 * Lets one player type a short name tag with their on-screen hand. While that player's hand is
 * inside this object's collider, the letter panel grows in and its buttons are enabled; a clicked
 * letter appends its character, and B, X or the backspace button delete the last one. The tag, at
 * most 6 characters, is written to FFF.tags each frame. When the hand leaves, the panel shrinks,
 * the buttons are disabled and the text reloads from FFF.tags.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class TagEnter : MonoBehaviour {
	private string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ!? .=-1234567890";
	public int playerNum;
	public GameObject holder;
	public Text tag;
	private string t = "";

	public List<MenuButton> letters;
	public MenuButton backSpace;
	private int max_chars = 6;
	private Hand h;
	private Collider2D col;
	private MenuButton mb;
	// Use this for initialization
	void Start () {
		mb = GetComponent<MenuButton> ();
		col = GetComponent<Collider2D> ();
		t = FFF.tags [playerNum];
		for (int a = 0; a < letters.Count; a++) {
			// Button a is labelled chars[a], and Update maps clicks back by the same index, so
			// button order must match chars.
			letters [a].GetComponentInChildren<Text>().text = chars [a] + "";
		}
	}
	
	// Update is called once per frame
	void Update () {
		bool inside = false;
		if (JoystickManager.PlayerActive (playerNum)) {
			if (h == null) {
				foreach (Hand ha in Hand.allHands) {
					if (ha.isActiveAndEnabled && ha.playerNum == playerNum) {
						h = ha;
					}
				}
			} else {
				tag.text = t;
				if (col.OverlapPoint(h.transform.position)) {
					inside = true;
				}
			}
		} else {
			tag.text = "";
		}
		if (inside) {
			h.no_rotate = true;
			holder.transform.localScale = Vector3.Lerp (holder.transform.localScale, Vector3.one, Time.deltaTime * 100);
			int letterIndex = 0;
			bool bbreak = false;
			if (h != null) {
				if (Controls.ButtonDown ("B", h.playerNum) || Controls.ButtonDown ("X", h.playerNum)) {
					bbreak = true;
				}
			}
			if (!bbreak) {
				foreach (MenuButton m in letters) {
					m.enabled = true;
					if (m.click) {
						if (m.clicking.Contains (h)) {
							if (t.Length < max_chars) {
								t += chars [letterIndex] + "";
							}
						}
					}
					letterIndex++;
				}
			}
			// B or X both block typing for that frame and delete one character, as the backspace
			// button does.
			if (bbreak || (backSpace.click && backSpace.clicking.Contains(h))) {
				if (t.Length > 0) {
					t = t.Substring (0, t.Length - 1);
				} 
			}
			FFF.tags[playerNum] = t;
		} else {
			t = FFF.tags [playerNum];
			holder.transform.localScale = Vector3.Lerp (holder.transform.localScale, Vector3.zero, Time.deltaTime * 100);
			foreach (MenuButton m in letters) {
				m.enabled = false;
			}
		}
	}
}
