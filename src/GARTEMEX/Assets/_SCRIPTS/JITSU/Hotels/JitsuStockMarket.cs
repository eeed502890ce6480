/*
 * Simulates a share price over timed "quarters" and lets the player move money between cash and
 * shares. Every 0.2 seconds `Update` runs `StockUpdate` and appends a chart point, with x the
 * fraction of the 30-second quarter and y the price over `ChartRange`. `AddRipple` schedules
 * delayed pushes to the price model. A quarter ends when the price reaches either clamp bound or
 * the time runs out. `EndQuarter` then reports the result through the parent `Jitsugyoka`, which
 * `Awake` must find, and rescales holdings to the reset price.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class JitsuStockMarket : MonoBehaviour
{
    float owned_cash = 5;
    float value = 10;

    /// <summary>
    /// Fixed weight in the influence total that damps every trend's share of each tick's change.
    /// </summary>
    float anti_influence = 4;

    float primary_influence = 1;
    float primary_settle = 0.5f;
    float primary_trend;

    float secondary_influence = 0.5f;
    float secondary_settle = 0.7f;
    float secondary_trend;

    float chaotic_magnitude = 0.2f;
    float chaotic_influence = 0.2f;
    float chaotic_settle = 0.7f;
    float chaos;

    float overall_change_multiplier = 3;

    public LineRenderer lr;

    public TextMesh cash_text;
    public TextMesh shares_text;
    public TextMesh share_delta_text;

    public Image cash_fill_image;

    float time;

    float owned_shares;

    List<Ripple> ripples = new List<Ripple>();

    float seconds_per_tick = 0.2f;
    float seconds_per_quarter = 30;

    /// <summary>
    /// A delayed effect: when `timer` reaches zero its adds are applied once, then it is discarded.
    /// </summary>
    public class Ripple
    {
        public float primary_add;
        public float secondary_add;
        public float chaotic_add;
        public float instant_add;
        public float timer = 0.5f;
    }
    Jitsugyoka parent;

    float cash_disp;
    float share_cash_disp;
    private void Awake()
    {
        parent = transform.parent.GetComponent<Jitsugyoka>();
    }

    /// <summary>
    /// The spend is capped at owned cash, and shares bought equal cash over price; for example, 1
    /// cash at price 10 buys 0.1 shares.
    /// </summary>
    public void BuyShares(float cash_to_spend = 1)
    {
        if(cash_to_spend > owned_cash)
        {
            cash_to_spend = owned_cash;
        }
        if (cash_to_spend <= 0) return;
        FTools.PlaySound("buy_small", 0.4f);
        owned_shares += cash_to_spend / SharePrice();
        owned_cash -= cash_to_spend;
    }

    /// <summary>
    /// Converts the requested cash into shares at the current price and caps it at the shares
    /// owned. For example, with 0.05 shares at price 10, asking for 1 sells 0.05 and yields 0.5.
    /// </summary>
    public void SellShares(float cash_to_obtain = 1)
    {
        float shares_to_sell = cash_to_obtain / SharePrice();
        if(shares_to_sell > owned_shares)
        {
            shares_to_sell = owned_shares;
        }
        
        if (shares_to_sell <= 0) return;
        FTools.PlaySound("buy_small", 0.4f);
        owned_shares -= shares_to_sell;
        owned_cash += shares_to_sell * SharePrice();
    }

    /// <summary>
    /// Counts cash plus the current market value of held shares.
    /// </summary>
    public bool HasFunds(float amt, bool including_shares = true)
    {
        return (owned_cash + (owned_shares * SharePrice()) >= amt);
    }

    /// <summary>
    /// Spends cash first and sells shares for the remainder. For example, with cash 2, an amount of
    /// 5 and price 10, it sells 0.3 shares. The sale proceeds land in `owned_cash` and are consumed
    /// by zeroing it.
    /// </summary>
    public bool SpendFunds(float amt, bool including_shares = true)
    {
        if (!HasFunds(amt, including_shares)) return false;

        float amount_from_shares = amt;
        if(amount_from_shares > owned_cash)
        {
            amount_from_shares -= owned_cash;
            owned_cash = 0;
            SellShares(amount_from_shares);
            owned_cash = 0;
        }
        else
        {
            owned_cash -= amt;
        }

        return true;
    }

    public void SellAllShares()
    {
        // A huge cash target makes `SellShares` cap at every owned share.
        SellShares(1e+34f);
    }

    public float Cash()
    {
        return owned_cash;
    }

    public float SharesValue()
    {
        return owned_shares * SharePrice();
    }

    public float SharePrice()
    {
        return value; 
    }

    public float ChartRange()
    {
        return 25;
    }

    public void AddRipple(float timer, float primary_add, float secondary_add = 0, float chaotic_add = 0, float instant_add = 0)
    {
        Ripple r = new Ripple();
        r.timer = timer;
        r.primary_add = primary_add;
        r.secondary_add = secondary_add;
        r.chaotic_add = chaotic_add;
        r.instant_add = instant_add;
        ripples.Add(r);
    }
    float last_add;
    public float LastAdd()
    {
        return last_add;
    }
    /// <summary>
    /// Expired ripples are folded in, and each trend and influence decays toward its baseline. The
    /// weighted trends and chaos are summed over the total influence, damped away from price 5,
    /// tripled and added to the price.
    /// </summary>
    void StockUpdate(float dt)
    {
        float add = 0;
        for(int i = 0; i < ripples.Count; i++)
        {
            Ripple r = ripples[i];
            r.timer -= dt;
            if(r.timer <= 0)
            {
                primary_trend += r.primary_add;
                // Ripples raise a trend's influence as well as the trend itself, by 20% of the add
                // here and 30% for the other two.
                primary_influence += r.primary_add * 0.2f;

                secondary_trend += r.secondary_add;
                secondary_influence += r.secondary_add * 0.3f;

                chaotic_magnitude += r.chaotic_add;
                chaotic_influence += r.chaotic_add * 0.3f;

                add += r.instant_add;
                ripples.RemoveAt(i);
                // Steps back so the element shifted into this slot is not skipped.
                i--;
            }
        }
        value = Mathf.Clamp(value, 0.5f, ChartRange());
        primary_influence = FTools.FloatMoveToward(primary_influence, 0.4f, primary_settle * .1f * dt);
        primary_trend = FTools.FloatMoveToward(primary_trend, 0, primary_settle * .02f * dt);


        secondary_influence = FTools.FloatMoveToward(secondary_influence, 0.5f, secondary_settle * .1f * dt);
        secondary_trend = FTools.FloatMoveToward(secondary_trend, 0, secondary_settle * .02f * dt);


        chaotic_magnitude = FTools.FloatMoveToward(chaotic_magnitude, 0.25f, chaotic_settle * 0.2f * dt);
        chaotic_influence = FTools.FloatMoveToward(chaotic_influence, 0.25f, chaotic_settle * 0.2f * dt);


        // Flipping the sign each tick makes chaos oscillate; with dt 0.2, the noise spans ±2 times
        // the magnitude before the clamp.
        chaos = -chaos + Random.Range(-chaotic_magnitude, chaotic_magnitude) * 10 * dt;
        chaos = Mathf.Clamp(chaos, -chaotic_magnitude, chaotic_magnitude);


        // Example: primary 1, secondary 0.5, chaotic 0.2 plus anti 4 gives 5.7, so a primary trend
        // of 1 adds about 0.175.
        float total_influence = (anti_influence + primary_influence + secondary_influence + chaotic_influence);
        add += (primary_trend * primary_influence) / total_influence;
        add += (secondary_trend * secondary_influence) / total_influence;
        add += (chaos * chaotic_influence) / total_influence;

        float from_center = Mathf.Abs(5 - value);
        // Prices from 4 to 6 are undamped; at price 14 the distance 9 divides the change by 3.
        add /= Mathf.Sqrt(Mathf.Max(1, from_center));
        if(add > 0)
        {
            // The displayed delta is taken before the ×3 multiplier.
            share_delta_text.text = "+" + add.ToString("F2");
        }
        else
        {
            share_delta_text.text = add.ToString("F2");
        }
        add *= overall_change_multiplier;
        value += add;
        last_add = add;
        value = Mathf.Clamp(value, 0.5f, ChartRange());


        // When the price sits on the floor with negative primary influence, an extra full-second
        // decay step pulls the model back faster.
        if (value <= 0.5f && primary_influence < 0)
        {
            BottomOutUpdate();
        }

    }
  

    void BottomOutUpdate() {
        float dt = 1;
        primary_influence = FTools.FloatMoveToward(primary_influence, 0.4f, primary_settle * .1f * dt);
        primary_trend = FTools.FloatMoveToward(primary_trend, 0, primary_settle * .02f * dt);

        secondary_influence = FTools.FloatMoveToward(secondary_influence, 0.5f, secondary_settle * .1f * dt);
        secondary_trend = FTools.FloatMoveToward(secondary_trend, 0, secondary_settle * .02f * dt);

        chaotic_magnitude = FTools.FloatMoveToward(chaotic_magnitude, 0.25f, chaotic_settle * 0.2f * dt);
        chaotic_influence = FTools.FloatMoveToward(chaotic_influence, 0.25f, chaotic_settle * 0.2f * dt);
    }

    List<Vector3> points;
    /// <summary>
    /// Two identical points give the line renderer a valid starting segment.
    /// </summary>
    private void Start()
    {
        points = new List<Vector3>();
        points.Add(new Vector3(0, value / ChartRange()));
        points.Add(new Vector3(0, value / ChartRange()));
        lr.SetPositions(points.ToArray());
    }

    float t;
    void Update()
    {
        t -= Time.deltaTime;
        time += Time.deltaTime / seconds_per_quarter;
        if(t < 0)
        {
            // Adding rather than resetting keeps ticks on a fixed 0.2-second cadence despite frame
            // jitter.
            t += seconds_per_tick;
            StockUpdate(seconds_per_tick);
            points.Add(new Vector3(time, value / ChartRange()));
            lr.positionCount = points.Count;
            lr.SetPositions(points.ToArray());
        }

        // Holding both keys adds 50 cash per second.
        if(Input.GetKey("`") && Input.GetKey("right ctrl"))
        {
            owned_cash += Time.deltaTime * 50;
        }

        if(value <= 0.5f || value >= ChartRange() || time >= 1)
        {
            EndQuarter();
        }
        lr.enabled = transform.localScale.x > 0.02f;
        // `Mathf.Lerp` clamps its factor at 1, so at low frame rates the display snaps to the real
        // value.
        cash_disp = Mathf.Lerp(cash_disp, owned_cash, Time.deltaTime* 50);
        cash_text.text = cash_disp.ToString("F2");

        float shares_cash = owned_shares * SharePrice();
        share_cash_disp = Mathf.Lerp(share_cash_disp, shares_cash, Time.deltaTime * 50);
        shares_text.text = share_cash_disp.ToString("F2");

        // The bar shows cash as a fraction of total wealth, or 0 when the total is 0.
        cash_fill_image.fillAmount = Mathf.Lerp(cash_fill_image.fillAmount, owned_cash + shares_cash > 0 ? owned_cash / (owned_cash + shares_cash) : 0, Time.deltaTime * 20);
    }

    /// <summary>
    /// Scaling shares by value/10 keeps their market value unchanged across the reset to price 10;
    /// for example, at price 15, 2 shares become 3.
    /// </summary>
    void EndQuarter()
    {
        string voxstr = "letsgo";
        if (value >= ChartRange())
        {
            parent.DisplayTitle("Amazing Quarter!");
        }
        else if (value <= 0.5f)
        {
            parent.DisplayTitle("Terrible Quarter!");
            voxstr = "fail";
        }
        else if(value < 7)
        {
            parent.DisplayTitle("Bad Quarter!");
            voxstr = "fail";
        }
        else if(value > 18)
        {
            parent.DisplayTitle("Great Quarter!");
        }
        else
        {
            parent.DisplayTitle("Quarter's Over!");
        }
        parent.PlayVoice(voxstr);
        owned_shares *= value/10;
        value = 10;
        points = new List<Vector3>();
        points.Add(new Vector3(0, value / ChartRange()));
        points.Add(new Vector3(0, value / ChartRange()));
        lr.SetPositions(points.ToArray());
        time = 0;

        // Each quarter grants one extra unit of cash.
        owned_cash += 1;



        // Restores the model parameters to the baselines that `StockUpdate` decays toward.
        primary_influence = 0.4f;
        primary_trend = 0;

        secondary_influence = 0.5f;
        secondary_trend = 0;

        chaotic_magnitude = 0.25f;
        chaotic_influence = 0.25f;
    }
}
