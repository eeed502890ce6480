/*
 * Draws a fighter from the state of the Fighter on its root object. Each LateUpdate spins the
 * sprite while the fighter is locked out or flailing, and otherwise faces and tilts it along the
 * fighter's direction. It then flickers the sprite's colour and copies the sprite into a
 * player-coloured shadow. Awake creates the status drawer child and gives it to the fighter. Start
 * creates the shadow, which LateUpdate uses.
 */
using UnityEngine;

public class FighterSprite : MonoBehaviour
{
    public string currentAnim = "";
    public float alpha = 1;

    Fighter fighter;
    private SpriteRenderer sr, shadow;
    void Awake()
    {
        fighter = transform.root.GetComponent<Fighter>();
        sr = GetComponent<SpriteRenderer>();
        GameObject sdrawer = Object.Instantiate(Resources.Load<GameObject>("Fighter Status"));
        sdrawer.transform.parent = transform;
        sdrawer.transform.localPosition = Vector3.zero;
        fighter.statusDrawer = sdrawer.GetComponent<StatusDrawer>();
    }
    void Start()
    {
        shadow = new GameObject("Shadow").AddComponent<SpriteRenderer>();
        shadow.transform.parent = transform;
        shadow.transform.localPosition = new Vector3(0.0625f,-0.0625f,0.05f);
        shadow.transform.localScale = Vector3.one;
        shadow.color = CharacterColors.GetColor(fighter.player);
    }

    float flailRotate = 0;
    private void LateUpdate()
    {
        RotationUpdate();
        FlickerUpdate();
        // Rotation runs first because it sets flipX, which the shadow copies below. The shadow is
        // hidden whenever the sprite is see-through or disabled.
        sr.flipY = fighter.currentState == Fighter.State.Down;
        if(sr.color.a < 1 || !sr.enabled)
        {
            shadow.enabled = false;
        }
        else
        {
            shadow.enabled = true;
            shadow.sprite = sr.sprite;
            shadow.flipX = sr.flipX;
            shadow.flipY = sr.flipY;
        }
    }

    private void FlickerUpdate()
    {
        Color col = new Color(1, 1, 1, alpha);
        if(fighter.Helpless())
        {
            // Sin + 1 swings brightness between 0 and 2. The lockout branch below uses twice the
            // rate, so the two states flicker at different speeds.
            float brightness = (Mathf.Sin(Time.realtimeSinceStartup * 35f) + 1f);
            col = new Color(brightness, brightness, brightness, this.alpha);
        }
        else if(fighter.lockoutTimer > 0)
        {
            float brightness = (Mathf.Sin(Time.realtimeSinceStartup * 70f) + 1f);
            col = new Color(brightness, brightness, brightness, this.alpha);
        }
        sr.color = col;
        // The shadow keeps its player colour and takes only the shared alpha.
        Color shade = shadow.color;
        shade.a = alpha;
        shadow.color = shade;
    }

    void RotationUpdate()
    {
        if (fighter.lockoutTimer > 0)
        {
            flailRotate += Time.deltaTime;
            // The target angle is lockoutTimer² × 1000 minus the accumulated spin, e.g.
            // lockoutTimer 0.5 after 0.1 s gives 250 − 100 = 150 degrees. Lerp clamps deltaTime ×
            // 1000 to 1 for any frame of a millisecond or longer, so the angle effectively snaps
            // to the target.
            transform.localEulerAngles = Vector3.Lerp(transform.localEulerAngles, 
                new Vector3(0, 0, Mathf.Pow(fighter.lockoutTimer, 2) * 1000f - flailRotate * 1000f),
                Time.deltaTime * 1000);
        }
        else if (fighter.Flailing())
        {
            flailRotate += Time.deltaTime;
            transform.localEulerAngles = Vector3.Lerp(transform.localEulerAngles, new Vector3(0, 0, -flailRotate * 1000f),
                Time.deltaTime * 1000);
        }
        else
        {
            flailRotate = 0;
            if(fighter.currentState == Fighter.State.LedgeGrab)
            {
                // Sways between −15 and +15 degrees while the fighter hangs on a ledge.
                transform.localEulerAngles = Vector3.Lerp(transform.localEulerAngles, 
                    new Vector3(0, 0, Mathf.Sin(Time.realtimeSinceStartup*20) * 15), 
                    Time.deltaTime * 1000);
            }
            if (fighter.direction.x > 0)
            {
                sr.flipX = true;
            }
            else if (fighter.direction.x < 0)
            {
                sr.flipX = false;
            }

            // A zero direction is replaced in the fighter itself with a unit vector matching the
            // current facing, so transform.right below never receives a zero vector.
            if (fighter.direction.magnitude == 0)
            {
                if (sr.flipX)
                    fighter.direction = Vector2.right;
                else
                    fighter.direction = Vector2.left;
            }
            // Points the local x axis along the direction when flipped and against it otherwise,
            // tilting the sprite toward the aim.
            if (sr.flipX)
                transform.right = fighter.direction;
            else
                transform.right = -fighter.direction;
        }


    }
}
