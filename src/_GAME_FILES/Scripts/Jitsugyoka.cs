/*
 * Runs a fighter whose abilities come from a list of equipment codes, bought through an in-game
 * stock market and shop that the player works while crouched. Init scales the base movement stats
 * once and calls RefreshEquipment, which turns the codes into gun shot counts, bomb power, a
 * special-move code and movement stats; the X, B and Y coroutines read those derived fields.
 * ChildUpdate shows the market and shop panels only while the RB coroutine holds the fighter
 * crouched, and routes X, B, Y and the stick to trading or shop navigation. ChildFixedUpdate
 * applies the midair rocket hover. Two nested AI classes read the same market, shop and flags to
 * choose button desires for computer players.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class Jitsugyoka : MoveSet
{
    /// <summary>
    /// Holds codes such as "GUN0" or "BMB0"; Find and the Has helpers match by substring, so the
    /// first entry of a category decides that category.
    /// </summary>
    public List<string> equipment = new List<string>();
    /// <summary>
    /// Placed along the aim direction while shooting, both in X and in LateUpdate.
    /// </summary>
    public GameObject arm0, arm1;

    /// <summary>
    /// When false, open_market_obj grows as a prompt; it becomes true on the first grounded crouch.
    /// </summary>
    private bool opened_market = true;

    /// <summary>
    /// Each physics step ChildFixedUpdate sets every effect's active flag to one shared value.
    /// </summary>
    public List<JitsuRocketEffect> rockets;

    /// <summary>
    /// Init replaces this default with 65% of the original jump; RefreshEquipment restores
    /// mStats.jump from it.
    /// </summary>
    private float base_jump = 1f;
    /// <summary>
    /// Seconds of hover granted by a midair jump; during the first 0.2 s of it the hover also runs
    /// without A held.
    /// </summary>
    private float boost_amt = 3f;

    /// <summary>
    /// Offset added to the fighter position for bullet spawns and arm placement.
    /// </summary>
    private Vector3 shoot_origin = new Vector3(0f, 0f, 0f);
    private Vector2 shootdirection = Vector2.zero;

    /// <summary>
    /// A bmb_power of zero or below makes B play the deny sound; both values are overwritten by
    /// RefreshEquipment during Init.
    /// </summary>
    private int bmb_power = -1, gun_shots = 2;
    /// <summary>
    /// Holds the whole code returned by Find("SPC"), or "" when none; Y compares it to pick a
    /// special.
    /// </summary>
    private string spc_power = "";

    //market stuff
    public JitsuStockMarket market;
    public JitsuShop shop;
    public ParticleSystem gunflash;

    /// <summary>
    /// Disabled while the market panel grows so ChildUpdate can jitter its position, then
    /// re-enabled once the panel reaches 0.94 scale.
    /// </summary>
    private HopAround markethop;

    private bool initial_buy;
    public GameObject init_buy_obj;
    public GameObject open_market_obj;

    /// <summary>
    /// Order matters: base_dash is captured after the 0.7 scaling and base_jump from the unscaled
    /// jump, and both must exist before RefreshEquipment, which rebuilds dash and jump from them.
    /// Example: an original jump of 10 gives base_jump 6.5.
    /// </summary>
    protected override void Init()
    {
        transform_effect = transform.Find("Transform Effect").GetComponent<ParticleSystem>();
        rb_override = true;
        RB_overrideMovement = true;
        // Must be fetched here because ChildUpdate uses markethop from the first crouch on.
        markethop = market.GetComponent<HopAround>();

        mStats.midair_jump_multiplier = 0f;
        mStats.dash *= 0.7f;
        base_dash = mStats.dash;
        // RefreshEquipment multiplies this; with no movement item rocketboost is 20 × 0.7 = 14,
        // the upward speed Boost sets.
        base_rocketboost = 20;

        base_jump = mStats.jump * 0.65f;
        mStats.jump = base_jump;
        mStats.dash_acceleration *= 0.7f;
        mStats.maxFallSpeed *= 0.3f;
        mStats.canFastFall = false;
        X_cooldown = 0.6f;
        B_cooldown = 1f;
        Y_cooldown = 1f;

        // Overwrites the X_cooldown and midair multiplier set above: with empty equipment
        // gun_shots is 1, so X_cooldown becomes 0.55 and the midair multiplier 0.7.
        RefreshEquipment();
        Y_overrideMovement = true;


        // Panels and the prompt start hidden; ChildUpdate lerps their scale from here.
        market.transform.localScale = Vector3.zero;
        shop.transform.localScale = Vector3.zero;
        open_market_obj.SetActive(false);
    }


    private ParticleSystem transform_effect;
    /// <summary>
    /// Needs Init to have run, since that is where transform_effect is assigned.
    /// </summary>
    public void DoTransformEffect()
    {
        transform_effect.Play();
    }

    /// <summary>
    /// Pairs a voice category with a clip; PlayVoice picks at random among the voices entries whose
    /// typ matches.
    /// </summary>
    [System.Serializable]
    public class VO
    {
        public string typ;
        public AudioClip clip;
    }
    /// <summary>
    /// Registers two AI understandings: one for trading and shopping, one for firing bombs and
    /// specials.
    /// </summary>
    public override void InformAI()
    {
        fighter.ai.Add(new AU_Jitsu(this, market, shop));
        fighter.ai.Add(new AU_Jitsu_Abilities(this));
    }

    /// <summary>
    /// Suggests B and Y presses aimed at the target, but only for abilities the current equipment
    /// provides.
    /// </summary>
    public class AU_Jitsu_Abilities : AI_AbilityUnderstanding
    {
        private Jitsugyoka jitsu;
        public AU_Jitsu_Abilities(Jitsugyoka _jitsu)
        {
            jitsu = _jitsu;
        }
        protected override List<AI_ControlsDesire> _Output(Fighter me, Fighter target)
        {
            List<AI_ControlsDesire> output = new List<AI_ControlsDesire>();
            // Points from this fighter to the target, so positive x means the target is to the
            // right and the stick desires aim at it.
            Vector2 delta = target.transform.position - me.transform.position;

            if (jitsu.HasBomb())
            {
                // Throws when within 4 units, or within 4 horizontally and less than 5 above; any
                // target below passes the y test. Example: delta (3, −10) has magnitude ≈10.4, yet
                // still passes the second test.
                if (delta.magnitude < 4 || (delta.y < 5 && Mathf.Abs(delta.x) < 4))
                {
                    if (jitsu.Bt <= 0)
                    {
                        output.Add(new AI_ControlsDesire("B", 1));
                        output.Add(new AI_ControlsDesire("L_X", delta.x));
                        output.Add(new AI_ControlsDesire("L_Y", delta.y));
                    }
                }
            }
            if (jitsu.HasSpecial())
            {
                // sin(t × 0.2) has a period of about 31.4 s, so new specials are wanted only in
                // alternating windows of about 15.7 s; the Y check keeps the button held once a
                // special is running, since AngelDia and Cataclysm need Y held for a full second
                // to charge.
                if (Mathf.Sin(Time.timeSinceLevelLoad * 0.2f) < 0 || me.GetCurrentAbilityButton().Equals("Y"))
                {
                    if (jitsu.Yt <= 0)
                    {
                        output.Add(new AI_ControlsDesire("Y", 1));
                        output.Add(new AI_ControlsDesire("L_X", delta.x));
                        output.Add(new AI_ControlsDesire("L_Y", delta.y));
                    }
                }
            }
            return output;
        }
    }

    /// <summary>
    /// Lowercases each entry before checking, so any casing of "bmb" counts, even for a code
    /// RefreshEquipment maps to no power, in which case B still plays the deny sound.
    /// </summary>
    public bool HasBomb()
    {
        for (int i = 0; i < equipment.Count; i++)
        {
            if (equipment[i].ToLower().Contains("bmb"))
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Any entry containing "spc" in any casing counts; Y runs Boost for a code it doesn't
    /// recognise.
    /// </summary>
    public bool HasSpecial()
    {
        for (int i = 0; i < equipment.Count; i++)
        {
            if (equipment[i].ToLower().Contains("spc"))
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Drives the crouch menu to trade shares and buy shop items, with a stick-freedom X behaviour
    /// as fallback.
    /// </summary>
    public class AU_Jitsu : AI_AbilityUnderstanding
    {
        private Jitsugyoka jitsu;
        private JitsuStockMarket market;
        private JitsuShop shop;

        /// <summary>
        /// Consulted in order while not crouched; the first non-empty result replaces all desires
        /// this class built for the frame.
        /// </summary>
        private List<AI_AbilityUnderstanding> backups = new List<AI_AbilityUnderstanding>();
        public AU_Jitsu(Jitsugyoka _jitsu, JitsuStockMarket _market, JitsuShop _shop)
        {
            jitsu = _jitsu;
            market = _market;
            shop = _shop;
            backups.Add(new AI_AU_Generic_StickFreedom("X", 20, true));
        }

        /// <summary>
        /// Accumulates frame time and is reset to 0 each time a trade branch fires.
        /// </summary>
        private float time_since_marketcheck = 100;
        protected override List<AI_ControlsDesire> _Output(Fighter me, Fighter target)
        {
            Vector2 delta = target.transform.position - me.transform.position;
            List<AI_ControlsDesire> output = new List<AI_ControlsDesire>();

            time_since_marketcheck += Time.deltaTime;


            if (me.TouchingGround())
            {
                // Buys when the market's last change is not below −0.05 and cash remains. sin(t ×
                // 120) changes sign about every 0.026 s, so each button desire flickers on and off
                // instead of staying held. With the shop open, B closes it first; then X buys.
                if (market.LastAdd() >= -0.05f && market.Cash() > 0)
                {
                    Debug.Log("C1");
                    output.Add(new AI_ControlsDesire("RB", 1));
                    time_since_marketcheck = 0;
                    if (jitsu.showshop)
                    {
                        if (Mathf.Sin(Time.timeSinceLevelLoad * 120f) < 0)
                        {
                            output.Add(new AI_ControlsDesire("B", 1));
                        }
                    }else if (Mathf.Sin(Time.timeSinceLevelLoad * 120f) < 0)
                    {
                        output.Add(new AI_ControlsDesire("X", 1));
                    }
                }
                else if (market.LastAdd() < -0.05f && market.SharesValue() > 0)
                {
                    // Sells when the market dropped more than 0.05 and shares are held; B closes
                    // an open shop, then B in the market view sells one share.
                    Debug.Log("C2");
                    output.Add(new AI_ControlsDesire("RB", 1));
                    time_since_marketcheck = 0;
                    if (jitsu.showshop)
                    {
                        if (Mathf.Sin(Time.timeSinceLevelLoad * 120f) < 0)
                        {
                            output.Add(new AI_ControlsDesire("B", 1));
                        }
                    }
                    else if (Mathf.Sin(Time.timeSinceLevelLoad * 120f) < 0)
                    {
                        output.Add(new AI_ControlsDesire("B", 1));
                    }
                }
                else
                {
                    // Looks for any locked item cheaper than cash plus share value minus 1.
                    // Example: cash 3 and shares worth 2.5 allow items priced below 4.5.
                    Debug.Log("C3");
                    //there is nothing more interesting on the stock market, just buy stuff
                    for (int i = 0; i < shop.items.Count; i++)
                    {
                        JitsuShop.Item item = shop.items[i];
                        if (item.unlocked == false)
                        {
                            if (item.price < market.Cash() + market.SharesValue()-1)
                            {
                                Debug.Log("C3A");
                                output.Add(new AI_ControlsDesire("RB", 1));
                                if (!jitsu.showshop)
                                {
                                    if (Mathf.Sin(Time.timeSinceLevelLoad * 120f) < 0)
                                    {
                                        output.Add(new AI_ControlsDesire("Y", 1));
                                    }
                                }
                                else
                                {
                                    // L_Y +1 reaches ChildUpdate's MoveCursor(true) branch and −1
                                    // its MoveCursor(false) branch; once selected equals i, A is
                                    // pressed.
                                    if (shop.selected < i && (Mathf.Sin(Time.timeSinceLevelLoad * 120f) < 0))
                                    {
                                        output.Add(new AI_ControlsDesire("L_Y", 1));
                                    }
                                    else if (shop.selected > i && (Mathf.Sin(Time.timeSinceLevelLoad * 120f) < 0))
                                    {
                                        output.Add(new AI_ControlsDesire("L_Y", -1));
                                    }
                                    else if (Mathf.Sin(Time.timeSinceLevelLoad * 120f) < 0)
                                    {
                                        output.Add(new AI_ControlsDesire("A", 1));
                                    }
                                }
                            }
                        }
                    }
                }

            }

            //Even if we didn't find anything interesting on the stock market, do backup stuff
            if (jitsu.crouching == false)
            {
                // Only reached while not crouched, so an open menu keeps priority over the
                // fallback.
                for (int i = 0; i < backups.Count; i++)
                {
                    List<AI_ControlsDesire> backupOutput = backups[i].Output(me, target);
                    if (backupOutput.Count > 0)
                    {
                        return backupOutput;
                    }
                }
            }
            

            return output;
        }
    }

    /// <summary>
    /// Dash after Init's scaling; RefreshEquipment multiplies from it so repeated refreshes don't
    /// compound.
    /// </summary>
    private float base_dash;
    private float base_rocketboost;
    /// <summary>
    /// Upward speed Boost applies, derived from base_rocketboost by the movement tier.
    /// </summary>
    private float rocketboost;
    /// <summary>
    /// Movement tier 0, 1 or 2; hover needs it above zero, and it scales how much the stick changes
    /// hover lift.
    /// </summary>
    private float fly = 0;

    /// <summary>
    /// True only while the grounded RB coroutine holds; it gates the market and shop panels and the
    /// AI fallback.
    /// </summary>
    private bool crouching = false;

    /// <summary>
    /// Vertical speed from the last airborne frame, read by _Land for camera shake.
    /// </summary>
    private float vy;
    /// <summary>
    /// Remaining hover seconds, set by a midair jump and cleared whenever grounded.
    /// </summary>
    private float boost;
    /// <summary>
    /// Collects every matching entry and plays one at random; with no match nothing plays.
    /// Random.Range(int, int) excludes its upper bound, so the index stays in range.
    /// </summary>
    public void PlayVoice(string typ)
    {
        List <VO> possibles = new List<VO>();
        for (int i = 0; i < voices.Length; i++)
        {
            if (voices[i].typ.Equals(typ))
            {
                possibles.Add(voices[i]);
            }
        }
        if (possibles.Count > 0)
        {
            FTools.PlaySound(possibles[Random.Range(0, possibles.Count)].clip, 1).priority=156;
        }
    }
    /// <summary>
    /// Seconds left during which LateUpdate pins the arms; each shot sets it to 0.2.
    /// </summary>
    private float shooting;
    [HideInInspector]
    public bool showshop;
    /// <summary>
    /// Delay between shop cursor steps while the stick stays tilted.
    /// </summary>
    private float shop_clicktimer;
    /// <summary>
    /// Every frame, in order: prompt scaling, title fade, animation choice, then crouch-only market
    /// or shop input, then collapsing whichever panel is not shown. The grounded check runs before
    /// the menu code, so an airborne frame clears crouching first and the menus close that same
    /// frame.
    /// </summary>
    protected override void ChildUpdate()
    {
        //influence market with own shots
        StockInfluenceUpdate();
        // Counts down the gap OnBulletHit needs before it may ripple the market again.
        infl_bullet -= Time.deltaTime;

        initial_buy = false;
        if (initial_buy)
        {
            init_buy_obj.transform.localScale = Vector3.Lerp(init_buy_obj.transform.localScale, Vector3.one, Time.deltaTime * 24f);
            if (Controls.ButtonDown("X", player))
            {
                market.SpendFunds(4f, true);
                FTools.PlaySound("equip", 0.4f);
                equipment.Add("GUN0");
                PlayVoice("letsgo");
                DisplayTitle("Ready, go!");
                RefreshEquipment();
                initial_buy = false;
            }
            else if (Controls.ButtonDown("B", player))
            {
                market.SpendFunds(3f, true);
                FTools.PlaySound("equip", 0.4f);
                PlayVoice("letsgo");
                equipment.Add("BMB0");
                DisplayTitle("Ready, go!");
                RefreshEquipment();
                initial_buy = false;
            }
        }
        else
        {
            init_buy_obj.transform.localScale = Vector3.Lerp(init_buy_obj.transform.localScale, Vector3.zero, Time.deltaTime * 24f);
        }

        // The open-market prompt grows only until the market has been opened once.
        if (!opened_market || initial_buy)
        {
            open_market_obj.transform.localScale = Vector3.Lerp(open_market_obj.transform.localScale, Vector3.one, Time.deltaTime * 24f);
        }
        else
        {
            open_market_obj.transform.localScale = Vector3.Lerp(open_market_obj.transform.localScale, Vector3.zero, Time.deltaTime * 24f);
        }

        //title fade
        title_grace -= Time.deltaTime;
        // After DisplayTitle's 0.2 s grace, the title slides right and fades; the constant 0.2/s
        // step on top of the lerp lets alpha actually reach 0 instead of only approaching it.
        if (title_grace <= 0)
        {
            title.transform.localPosition = Vector3.Lerp(title.transform.localPosition, new Vector3(6, -0.41f, -1f), Time.deltaTime * 2f);
            Color c = title.color;
            c.a = Mathf.Lerp(c.a, 0, Time.deltaTime * 5f);
            c.a = FTools.FloatMoveToward(c.a, 0, Time.deltaTime * 0.2f);
            title.color = c;
        }

        if (fighter.Grounded())
        {
            if (crouching)
            {
                anim.SetAnimation("crouch");
                // The voice plays once, on the first crouch, because opened_market then stays
                // true.
                if (!opened_market)
                {
                    //open!
                    PlayVoice("letsgo");
                }
                opened_market = true;
                initial_buy = false;
            }
            else if (Controls.LStick(player).x != 0)
            {
                anim.SetAnimation("walk");
            }
            else
            {
                anim.SetAnimation("idle");
            }
        }
        else
        {
            // Leaving the ground ends the crouch state, and vy keeps the fall speed for _Land.
            crouching = false;
            vy = rig.velocity.y;
            if (fighter.currentState == Fighter.State.LedgeGrab)
            {
                anim.SetAnimation("ledgegrab");
            }
            else
            {
                anim.SetAnimation("aerial");
            }
        }

        shop_clicktimer -= Time.deltaTime;
        // Market and shop input only work while crouched; the shop view takes precedence over the
        // market view.
        if (crouching)
        {
            if (showshop)
            {
                shop.transform.localScale = Vector3.Lerp(shop.transform.localScale, Vector3.one, Time.deltaTime * 20f);
                if (Controls.ButtonDown("A", player))
                {
                }
                if (Controls.ButtonDown("B", player))
                {
                    showshop = false;
                }
                // A tilt past 0.5 moves one step and waits 0.12 s; a neutral stick zeroes the
                // timer so the next tilt moves at once. Example: holding up for 0.5 s steps at 0,
                // 0.12, 0.24, 0.36 and 0.48 s, five moves in all.
                if (shop_clicktimer <= 0)
                {
                    if (Controls.LStick(player).y > 0.5f)
                    {
                        shop.MoveCursor(true);
                        shop_clicktimer = 0.12f;
                    }
                    else if (Controls.LStick(player).y < -0.5f)
                    {
                        shop.MoveCursor(false);
                        shop_clicktimer = 0.12f;
                    }else
                    {
                        shop_clicktimer = 0;
                    }
                }
            }
            else
            {
                market.transform.localScale = Vector3.Lerp(market.transform.localScale, Vector3.one, Time.deltaTime * 20f);
                if (market.transform.localScale.x < 0.94f)
                {
                    markethop.enabled = false;
                    // Shakes the panel around its hop home with radius 0.4 − 0.3 × scale: 0.25 at
                    // half size, about 0.118 at 0.94, after which HopAround takes over.
                    market.transform.localPosition = markethop.Home() + (Vector3)(Random.insideUnitCircle * (0.4f - market.transform.localScale.x * 0.3f));
                }
                else
                {
                    markethop.enabled = true;
                }
                // Each press trades exactly one share; Y switches to the shop view, where B
                // switches back.
                if (Controls.ButtonDown("X", player))
                {
                    market.BuyShares(1);
                    DisplayTitle("Bought Shares!");
                }
                if (Controls.ButtonDown("B", player))
                {
                    market.SellShares(1);
                    DisplayTitle("Sold Shares!");
                }
                if (Controls.ButtonDown("Y", player))
                {
                    showshop = true;
                    DisplayTitle("Let's Go Shopping!");
                }
            }
        }
        else
        {
            // Clearing this whenever not crouched makes the next crouch start on the market view.
            showshop = false;
        }

        // Collapses panels to zero width and half height; the shop collapses whenever it is not
        // the shown view, even while crouched.
        if ((crouching == false)||showshop)
        {
            market.transform.localScale = Vector3.Lerp(market.transform.localScale, new Vector3(0, 0.5f, 1), Time.deltaTime * 20f);
        }
        if ((crouching == false) || (showshop==false)) { 
        shop.transform.localScale = Vector3.Lerp(shop.transform.localScale, new Vector3(0, 0.5f, 1), Time.deltaTime * 20f);
        }
    }

    private float booster_extra;
    /// <summary>
    /// The local rockets flag shadows the field, hence this.rockets in the loop below; it ends true
    /// if the hover or a Y ability is running.
    /// </summary>
    protected override void ChildFixedUpdate()
    {
        bool rockets = false;



        if (fighter.Grounded())
        {
            boost = 0;
        }
        if (fly <= 0)
        {
            rockets = false;
        }
        // Hover needs both remaining boost and a movement tier with fly above zero.
        if (boost>0 && fly > 0)
        {
            booster_extra += Time.deltaTime;
            boost -= Time.deltaTime;
            // Letting go of A after the 0.2 s grace zeroes boost, so hover cannot resume until the
            // next midair jump.
            if (Controls.ButtonAtAll("A", fighter.player) ||(boost>boost_amt-0.2f))
            {
                // Upward force scales with gravity magnitude and the stick: with fly 2, full up
                // gives ×1.6 and full down ×0.4; AddForce(−velocity) damps drift.
                rig.AddForce(Vector2.up * -Physics2D.gravity.y * (1f + Controls.LStick(fighter.player).y * 0.3f * fly));
                rig.AddForce(-rig.velocity);
                rockets = true;
            }
            else
            {
                boost = 0;
            }
        }
        // Rocket effects also show while any Y ability runs, including the boost and charged
        // specials.
        if (fighter.GetCurrentAbilityButton().Equals("Y"))
        {
            rockets = true;
        }
        for (int i = 0; i < this.rockets.Count; i++)
        {
            this.rockets[i].active = rockets;
        }
    }
    protected override void _Land(Collider2D ground)
    {
        // Shakes only for landings faster than 1 unit/s; |vy| × 0.2 clamped to 0.1–0.3, so vy −1.2
        // gives 0.24 and anything from −1.5 down gives 0.3.
        if (vy < -1f)
        {
            MainCameraPivot.shake = Mathf.Clamp(Mathf.Abs(vy) * 0.2f, 0.1f, 0.3f);
        }
    }
    /// <summary>
    /// Only midair jumps refill the hover; ground jumps leave boost untouched.
    /// </summary>
    protected override void _Jump(bool midair)
    {
        if (midair)
        {
            booster_extra = 0;
            boost = boost_amt;
        }
    }

    /// <summary>
    /// Runs after Update each frame, so while shooting lasts these arm positions win over any set
    /// earlier that frame.
    /// </summary>
    private void LateUpdate()
    {

        if (shooting > 0)
        {
            shooting -= Time.deltaTime;
            
            arm0.transform.position = transform.position + shoot_origin + (Vector3)shootdirection * 7;
            arm1.transform.position = transform.position + shoot_origin + (Vector3)shootdirection * 0.2f;
        }
    }
    /// <summary>
    /// Turns equipment codes into ability numbers and must run again after equipment changes.
    /// Example: "GUN1" gives 6 shots and X_cooldown 0.5 + 6 × 0.05 = 0.8; no gun gives the default,
    /// so X still fires 1 shot.
    /// </summary>
    public void RefreshEquipment()
    {
        string gun = Find("GUN");
        switch(gun)
        {
            case "GUN0":gun_shots = 3;break;
            case "GUN1": gun_shots = 6; break;
            case "GUN2": gun_shots = 10; break;
            default:
                gun_shots = 1;break;
        }
        X_cooldown = 0.5f + gun_shots * 0.05f;

        // bmb_power multiplies bomb power and damage in B; −1 blocks B.
        string bomb = Find("BMB");
        switch (bomb)
        {
            case "BMB0": bmb_power = 1; break;
            case "BMB1": bmb_power = 2; break;
            case "BMB2": bmb_power = 3; break;
            default:
                bmb_power =-1; break;
        }


        spc_power = Find("SPC");

        //movement messes with stats! We want to scale up/down some stats.
        mStats.jump = base_jump;
        // Movement tiers trade midair jump height for hover and faster dash and boost. Example:
        // MNV2 sets dash to 1.6 × base_dash and rocketboost 20 × 1.4 = 28; no movement item gives
        // multiplier 0.7, dash ×0.75 and rocketboost 14.
        string mnv = Find("MNV");
        switch (mnv)
        {
            case "MNV0": 

                mStats.midair_jump_multiplier = 1.4f;
                rocketboost = base_rocketboost;
                mStats.dash = base_dash;
                fly = 0;
                break;
            case "MNV1":
                mStats.midair_jump_multiplier = 0f;
                mStats.dash = base_dash * 1.3f;
                rocketboost = base_rocketboost * 1.2f;
                fly = 1;
                break;
            case "MNV2":
                mStats.midair_jump_multiplier = 0f;
                mStats.dash = base_dash * 1.6f;
                rocketboost = base_rocketboost * 1.4f;
                fly = 2;
                break;
            default:
                mStats.midair_jump_multiplier = 0.7f;
                mStats.dash = base_dash * 0.75f;
                rocketboost = base_rocketboost * 0.7f;
                fly = 0;
                break;
        }




    }
    /// <summary>
    /// Uppercases only the tag, so entries must use uppercase codes to match; returns the first
    /// match, or "" so the callers' switches fall to their defaults.
    /// </summary>
    private string Find(string typ)
    {
        for (int i = 0; i < equipment.Count; i++)
        {
            if (equipment[i].Contains(typ.ToUpper())) return equipment[i];
        }
        return "";
    }

    /// <summary>
    /// Fires gun_shots bullets one after another, freezing the fighter's motion for each; between
    /// shots the aim turns toward the current stick by at most 0.1 rad.
    /// </summary>
    protected override IEnumerator X(Vector2 stick)
    {
        if (gun_shots <= 0)
        {
            FTools.PlaySound("deny0", 0.4f);
            yield break;
        }

        // Copied so that a RefreshEquipment during the burst doesn't change its length.
        int shots = gun_shots;
        stick = ForceDirection(stick);
        while (shots>0)
        {
            // A neutral stick leaves the aim as is.
            Vector2 aim = Controls.LStick(player);
            if (aim.magnitude > 0) {
                aim = aim.normalized;
                stick = Vector3.RotateTowards(stick, aim, 0.1f, 0);
            }

            shots--;
            anim.SetAnimation("shoot");
            shooting = 0.2f;
            yield return 1;
            anim.SetAnimation("shoot");
            Debug.Log("SS");
            var f = FTools.PlaySound("shoot1", 0.6f);
            f.volume = f.volume + Random.Range(-0.08f,0.05f);
            f.pitch = f.pitch + Random.Range(-0.05f, 0.05f);
            // A zero aim falls back to the facing direction so the bullet always has a heading.
            if (stick.magnitude == 0)
            {
                stick = fighter.direction;
            }
            Vector2 s2 = stick.normalized;
            rig.velocity *= 0;
            rig.gravityScale = 0;
            shootdirection = stick.normalized;
            Hit bullet = FTools.Create("Attacks/JitsuBullet").GetComponent<Hit>();
            bullet.parent = fighter;
            bullet.transform.position = this.transform.position + shoot_origin + (Vector3)s2 * 1.5f;
            bullet.hurtParent = false;
            bullet.stayTime = 4f;
            bullet.transform.up = s2;
            bullet.GetComponent<Rigidbody2D>().velocity = s2 * 25;
            bullet.GetComponent<Rigidbody2D>().gravityScale = 0f;
            bullet.direction = s2;
            gunflash.Play();
            // Clearing listeners before adding OnBulletHit leaves the market callback as the only
            // listener, attached once.
            bullet.onHit.RemoveAllListeners();
            //influence market
            bullet.onHit.AddListener(OnBulletHit);
            arm0.transform.position = Vector3.Lerp(arm0.transform.position,(transform.position + (Vector3)stick*2f),Time.deltaTime*10);
            arm1.transform.position = Vector3.Lerp(arm1.transform.position, (transform.position + (Vector3)stick * 0.3f), Time.deltaTime * 10);
            // Holds the pose about 0.04 s between shots; with 3 shots the burst lasts roughly
            // three times one frame plus 0.04 s.
            for (float t=0.04f;t>0;t-=Time.deltaTime)
            {
                arm0.transform.position = transform.position + (Vector3)stick * 2f;
                arm1.transform.position = transform.position + (Vector3)stick * 0.3f;
                rig.velocity *= 0;
                yield return 1;
            }
        }
    }

    /// <summary>
    /// Set to 0.3 after each ripple, limiting bullet ripples to one per 0.3 s however many bullets
    /// land.
    /// </summary>
    private float infl_bullet;
    private void StockInfluenceUpdate()
    {

    }

    public void OnBulletHit()
    {
        if (infl_bullet <= 0f)
        {
            market.AddRipple(0.2f, 0.06f, 0.03f, 0.04f, 0f);
            infl_bullet = 0.3f;
        }
    }
    /// <summary>
    /// Sends the market a ripple with negative arguments when this fighter dies.
    /// </summary>
    protected override void _Die()
    {
        market.AddRipple(0.5f, -1f, -1f, 1f, -0.5f);
    }
    protected override void OnOtherFighterDeath(Fighter other)
    {
        // Counts the other fighters, forcing at least 1 to avoid dividing by zero. Example: 4
        // fighters give n = 3, so the ripple uses 1/3 and 0.5/3 ≈ 0.167.
        int n = Fighter.ALL_FIGHTERS.Count-1;
        if (n == 0) n = 1;
        market.AddRipple(0.5f, 1f/n, 1f/n, 1f, 0.5f/n);
    }
    /// <summary>
    /// Throws one bomb scaled by bmb_power. Example: BMB2 triples power and damage and scales size
    /// by 1 + 3 × 0.4 = 2.2.
    /// </summary>
    protected override IEnumerator B(Vector2 stick)
    {
        if (bmb_power <= 0)
        {
            FTools.PlaySound("deny0", 0.4f);
            yield break;
        }
        // With no stick input the throw goes straight up, for a launch velocity of (0, 35).
        if (stick.magnitude <= 0)
        {
            stick = Vector2.up;
        }
        Hit bomb = Hit.CreateHitbox(Resources.Load<GameObject>("Hitboxes/Bomb"), fighter, this.transform.position,4f);
        FTools.PlaySound("drop0", 0.4f);
        bomb.GetComponent<Rigidbody2D>().velocity = stick * 25+Vector2.up*10;
        bomb.GetComponent<Rigidbody2D>().gravityScale = 1f;
        bomb.power *= bmb_power;
        bomb.damage *= bmb_power;
        bomb.transform.localScale *= (1+(bmb_power * 0.4f));
        yield return 1;
    }
    /// <summary>
    /// Only starts when grounded; crouching and shielding are set and velocity is held at zero for
    /// as long as RB stays down.
    /// </summary>
    protected override IEnumerator RB(Vector2 stick)
    {

        if (fighter.Grounded())
        {
            crouching = true;
            fighter.shielding = true;
            while (Controls.ButtonAtAll("RB", player))
            {
                rig.velocity *= 0;
                yield return 1;
            }
            crouching = false;
        }
        

    }
    /// <summary>
    /// Has no yield, so it is a plain method returning the enumerator of the chosen special;
    /// anything other than SPC0 or SPC1 gives Boost.
    /// </summary>
    protected override IEnumerator Y(Vector2 stick)
    {
        if (spc_power.Equals("SPC0"))//Angel Dia
        {
            return AngelDia(stick);
        }else if (spc_power.Equals("SPC1"))//Market Cataclysm
        {
            return Cataclysm(stick);
        }
        else
        {
            return Boost(stick);//Boost
        }
        
    }
    /// <summary>
    /// Launches upward at rocketboost with gravity off, allows dash-speed steering for 0.5 s, then
    /// leaves the fighter helpless.
    /// </summary>
    private IEnumerator Boost(Vector2 stick)
    {
        rig.gravityScale = 0;
        FTools.PlaySound("jitsuboost", 0.4f);
        rig.velocity = new Vector2(rig.velocity.x, rocketboost);
        float t = 0.5f;
        while (t > 0)
        {
            fighter.Control_MoveHorizontal(mStats.dash, 120f, 0f);
            t -= Time.deltaTime;
            rig.gravityScale = 0f;
            yield return 1;
        }
        fighter.MakeHelpless();
    }
    private IEnumerator Den(Vector2 stick)
    {
        yield break;
    }

    /// <summary>
    /// Y must be held for a full second of charge; releasing early leaves t above 0, so nothing
    /// fires and the fighter is not made helpless. The charge sound repeats every 0.25 s, pitch
    /// rising from 0.8 to 0.85 as t falls from 1 to 0.
    /// </summary>
    private IEnumerator AngelDia(Vector2 stick)
    {
        float st = 0;
        float t = 1f;
        while (Controls.ButtonAtAll("Y", player))
        {
            yield return 1;
            t -= Time.deltaTime;
            rig.gravityScale = 0;
            rig.velocity = Vector2.MoveTowards(rig.velocity, Vector2.zero, Time.deltaTime * 8);
            st -= Time.deltaTime;
            if (st <= 0)
            {
                st += 0.25f;
                FTools.PlaySound("charge1", 0.4f).pitch = 0.7f + (3-t)*0.05f;
            }
            if (t <= 0)
            {
                break;
            }
        }
        // Fires five lasers 0.2 s apart; each is parented to the fighter and turns toward the
        // stick by Time.deltaTime radians per frame, about 1 rad/s.
        if (t <= 0)
        {
            for (int i = 0; i < 5; i++)
            {
                FTools.PlaySound("laser0", 0.4f).pitch += Random.Range(-0.2f, 0.2f);
                MainCameraPivot.shake = 0.1f;

                stick = Controls.LStick(player);
                stick = ForceDirection(stick);
                GameObject laser_aimer = FTools.Create("Attacks/JitsuLaser");
                OmenLaser OL = laser_aimer.GetComponent<OmenLaser>();

                OL.parent = fighter;
                OL.transform.position = transform.position;
                OL.transform.forward = stick;
                OL.transform.parent = transform;
                float tt = 0.2f;
                while (tt > 0)
                {
                    rig.gravityScale = 0;
                    var s = Controls.LStick(player);
                    if (s.magnitude > 0)
                    {
                        OL.transform.forward = Vector3.RotateTowards(OL.transform.forward, s.normalized, Time.deltaTime, 0);
                    }
                    rig.velocity = Vector2.MoveTowards(rig.velocity, Vector2.zero, Time.deltaTime * 8);
                    tt -= Time.deltaTime;
                    yield return 1;
                }
            }
            fighter.MakeHelpless();
        }
    }
    /// <summary>
    /// Same one-second held charge as AngelDia, with the pitch running from 0.85 to 0.9.
    /// </summary>
    private IEnumerator Cataclysm(Vector2 stick)
    {
        float st = 0;
        float t = 1f;
        while (Controls.ButtonAtAll("Y", player))
        {
            yield return 1;
            t -= Time.deltaTime;
            rig.gravityScale = 0;
            rig.velocity = Vector2.MoveTowards(rig.velocity, Vector2.zero, Time.deltaTime * 8);
            st -= Time.deltaTime;
            if (st <= 0)
            {
                st += 0.25f;
                FTools.PlaySound("charge1", 0.4f).pitch = 0.7f + (4 - t) * 0.05f;
            }
            if (t <= 0)
            {
                break;
            }
        }
        // Drops eight bombs 0.2 s apart, each launched at speed 7 in a random direction plus 7
        // upward, with doubled power and damage and 1.8× size.
        if (t <= 0)
        {
            for (int i =0;i<8;i++)
            {
                Hit bomb = Hit.CreateHitbox(Resources.Load<GameObject>("Hitboxes/Bomb"), fighter, this.transform.position, 4f);
                FTools.PlaySound("drop0", 0.4f);
                bomb.GetComponent<Rigidbody2D>().velocity = Random.insideUnitCircle.normalized*7 + Vector2.up * 7;
                bomb.GetComponent<Rigidbody2D>().gravityScale = 0.8f;
                bomb.power *= 2f;
                bomb.damage *= 2f;
                bomb.transform.localScale *= 1.8f;
                float tt = 0.2f;
                while (tt>0)
                {
                    rig.gravityScale = 0f;
                    rig.velocity = Vector2.MoveTowards(rig.velocity, Vector2.zero, Time.deltaTime * 8);
                    tt -= Time.deltaTime;
                    yield return 1;
                }
            }
            fighter.MakeHelpless();
        }
        yield return 1;
    }

    /// <summary>
    /// Resets the title to its start position, opaque white, and gives it 0.2 s before ChildUpdate
    /// starts fading it.
    /// </summary>
    public void DisplayTitle(string tex)
    {
        title_grace = 0.2f;
        title.transform.localPosition = new Vector3(0, -0.41f, -1f);
        title.color = Color.white;
        title.text = tex;
    }


    private float title_grace;
    /// <summary>
    /// Searched by PlayVoice by typ; the code here asks for "letsgo".
    /// </summary>
    public VO[] voices;
    public TextMesh title;
}
