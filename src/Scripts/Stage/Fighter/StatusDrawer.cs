/*
 * Draws a fighter's status visuals after each frame's updates: wings during respawn, a hand at the
 * grabbed ledge during a ledge grab, and a shield bubble sized by the shield amount. The shield
 * eases toward its target scale every frame and plays a burst when shielding ends with shield
 * left. ShieldHit plays the hit particles when called.
 */
using UnityEngine;

public class StatusDrawer : MonoBehaviour
{
    Fighter fighter;

    public SpriteRenderer wings;
    private float prevShieldAmount = -1;
    public SpriteRenderer grabhand;

    public GameObject shield;
    public ParticleSystem shieldBurst;
    public ParticleSystem shieldHit;

    bool prevshielding;
    float shieldscale = 1;

    // Start is called before the first frame update
    void Start()
    {
        fighter = transform.root.GetComponent<Fighter>();
        shield.transform.localScale = Vector3.zero;
        Bounds b = fighter.Hitbox().bounds;
        // The shield scales to the larger side of the hitbox, but never below 1.
        if(b.size.x > shieldscale)
        {
            shieldscale = b.size.x;
        }
        if(b.size.y > shieldscale)
        {
            shieldscale = b.size.y;
        }
    }

    void LateUpdate()
    {
        wings.enabled = fighter.currentState == Fighter.State.Respawn;
        grabhand.enabled = fighter.currentState == Fighter.State.LedgeGrab;

        if(grabhand.enabled)
        {
            grabhand.transform.position = fighter.grabbed.transform.position;
            grabhand.flipX = fighter.grabbed.transform.position.x > fighter.transform.position.x;
        }

        Vector3 shieldv = Vector3.zero;
        float shieldamt = fighter.shieldAmount;
        if(fighter.currentState == Fighter.State.Aerial)
        {
            // Airborne fighters always show a full-size shield.
            shieldamt = 1;
        }

        if (fighter.shielding)
        {
            // With shieldamt 0.5 and shieldscale 2, the target scale is (0.1 + 0.25) * 2 = 0.7.
            shieldv = Vector3.one * (0.1f + 0.5f * shieldamt) * shieldscale;
            shieldBurst.transform.localScale = shield.transform.localScale;
            shieldHit.transform.localScale = shield.transform.localScale;
        }
        shield.transform.localScale = Vector3.Lerp(shield.transform.localScale, shieldv, Time.deltaTime * 50);

        if(!fighter.shielding && prevshielding && fighter.shieldAmount > 0)
        {
            shieldBurst.Play();
        }

        prevshielding = fighter.shielding;
    }

    public void ShieldHit()
    {
        shieldHit.Play();
    }
}
