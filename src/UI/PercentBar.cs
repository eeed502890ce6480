/*
 * Shows one player's damage percent, lives and portrait, with the panel swaying around its rest
 * position and swaying faster under camera shake. It stays hidden until it finds the Fighter whose
 * player number matches, and it searches again if that Fighter becomes null.
 */
using UnityEngine;
using UnityEngine.UI;

public class PercentBar : MonoBehaviour
{
    // Use this for initialization
    public Image image;
    public int player = 1;
    public Text text;
    Shadow textShadow;
    Fighter fighter;
    public Text lifeText;
    CanvasGroup cg;

    void Awake()
    {
        textShadow = text.GetComponent<Shadow>();
        cg = GetComponent<CanvasGroup>();
        lifeText = transform.Find("Lives").GetComponent<Text>();
        // Random phases keep several bars from swaying in step.
        xt = Random.Range(0f, 100f);
        yt = Random.Range(0f, 100f);
        home = transform.localPosition;
    }
    bool imageSet;

    float percent;
    float xMag = 0.6f;
    float yMag = 0.6f;

    float xt;
    float yt;

    Vector3 home;
    // Update is called once per frame
    void Update()
    {
        xt += Time.deltaTime * 2f + Time.deltaTime * 1.5f * MainCameraPivot.shake * 55;
        yt += Time.deltaTime * 2f + Time.deltaTime * MainCameraPivot.shake * 55;

        // The phases still advance before this check, but nothing moves or shows until the fighter
        // list exists.
        if (Fighter.ALL_FIGHTERS == null)
            return;

        // Dividing the screen width by 500 keeps the sway proportional to resolution: at 1000
        // pixels the sway doubles.
        transform.localPosition = home + new Vector3(Mathf.Sin(xt) * xMag, Mathf.Sin(yt) * yMag, 0) * (1 + MainCameraPivot.shake * 0.1f) * Screen.width/500;

        if (fighter == null)
        {
            cg.alpha = 0;
            foreach(Fighter f in Fighter.ALL_FIGHTERS)
            {
                if (f.player == player)
                {
                    fighter = f;
                    break;
                }
            }
        }
        else
        {
            cg.alpha = 1;
            // The shown percent moves toward the real damage at up to 200 points per second and is
            // floored for display.
            percent = FTools.FloatMoveToward(percent, fighter.damage, Time.deltaTime * 200);
            text.text = Mathf.FloorToInt(percent) + "%";
            // player is 1-based here, so player 1 takes the first color.
            textShadow.effectColor = CharacterColors.inst.colors[player - 1];
            int l = FFF.lives[player];
            // Up to eight lives are drawn as that many X marks. More are shown as a count, so 12
            // lives become "12X".
            if (l > 8)
            {
                lifeText.text = l + "X";
            }
            else
            {
                string s = "";
                for (int i = 0; i < l; i++)
                {
                    s = s + "X";
                }

                lifeText.text = s;
            }
        }

        // The portrait is set only once, on the first frame the fighter has a sprite.
        if (!imageSet && fighter != null && fighter.Sprite() != null)
        {
            imageSet = true;
            image.sprite = fighter.Sprite().sprite;
        }
    }
}
