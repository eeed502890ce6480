/*
 * Routes controller input for up to a handful of local, remote and CPU players through one
 * scene-wide singleton. At startup `Init` fills two pools with candidate controllers: every
 * supported pad type for OS joystick slots 1 to 8, plus two keyboard layouts. Each frame `Update`
 * claims a candidate into `defined_players` when it reports Start and its slot's OS name suits its
 * type. It then updates every joystick. Player numbers given to the static queries are 1-based and
 * map to `defined_players[player - 1]`, so a player's number is its order of joining.
 */
using System.Collections.Generic;
using UnityEngine;

public class JoystickManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to run `Awake`; every static member reads through it.
    /// </summary>
    public static JoystickManager inst;

    bool DEBUG_MODE;
    public static readonly string[] button_names = new string[] { "A", "X", "Y", "B", "Start", "LB", "RB" };
    public static readonly string[] axis_names = new string[] { "L_X",  "L_Y",  "R_X",  "R_Y" };

    /// <summary>
    /// One entry per controller type per OS slot id; claiming a slot removes all of that id's
    /// entries together.
    /// </summary>
    [SerializeField] List<Joystick> joystick_pool = new List<Joystick>();
    /// <summary>
    /// Keyboard layouts, claimed one at a time and returned here when a player switches away from a
    /// keyboard.
    /// </summary>
    [SerializeField] List<Joystick> misc_pool = new List<Joystick>();
    [SerializeField] List<Joystick> defined_players = new List<Joystick>();

    public static int NumPlayers()
    {
        return inst.defined_players.Count;
    }

    public static List<Joystick> GetConnectedJoysticks()
    {
        return inst.defined_players;
    }

    /// <summary>
    /// Places a network player by `nid` and returns its zero-based list index, or -1 when no new
    /// slot exists. An existing entry for `nid` is pulled out and reinserted, so
    /// `authoritative_playerindex` can move it. For example, with four players and `nid` at index
    /// 1, removal leaves three and inserting at 0 returns 0.
    /// </summary>
    public static int ConnectRemote(int nid, string typ, int authoritative_playerindex = -1)
    {
        Joystick j = null;
        for(int i = 0; i < inst.defined_players.Count; i++)
        {
            Joystick l = inst.defined_players[i];
            if(l.nid == nid)
            {
                if(l is Joystick_Remote)
                {
                    ((Joystick_Remote)l).localType = typ;
                }
                j = l;
                inst.defined_players.RemoveAt(i);
            }
        }
        // New remote players are only created while fewer than four players are defined.
        if(j == null && inst.defined_players.Count < 4)
        {
            Joystick_Remote r = new Joystick_Remote(0);
            r.nid = nid;
            r.type = "remote";
            r.localType = typ;
            j = r;
        }
        if(j == null)
        {
            return -1;
        }
        if(authoritative_playerindex >= 0)
        {
            // The index is clamped to the current count so `Insert` cannot throw on an
            // out-of-range position.
            inst.defined_players.Insert(Mathf.Min(authoritative_playerindex, inst.defined_players.Count), j);
        }
        else
        {
            inst.defined_players.Add(j);
        }
        // Anything pushed past the fourth position by the insert is dropped; if that is `j`,
        // `IndexOf` returns -1.
        while(inst.defined_players.Count > 4)
        {
            inst.defined_players.RemoveAt(4);
        }
        return inst.defined_players.IndexOf(j);
    }

    /// <summary>
    /// Appends without the four-player limit that `ConnectRemote` applies.
    /// </summary>
    public static void AddCPU(string cpu_type)
    {
        Joystick_CPU j = new Joystick_CPU(-1);
        j.cpu_type = cpu_type;
        inst.defined_players.Add(j);
    }

    /// <summary>
    /// Swaps a player's controller for a fresh one of the named type on the same OS slot id. An
    /// unrecognised type string leaves the player unchanged.
    /// </summary>
    public static void DemandJoystickTypeSwitch(int player, string type)
    {
        if (!PlayerActive(player)) return;
        Joystick old_joy = inst.defined_players[player - 1];
        Joystick new_joy = null;
        switch(type)
        {
            case "xbox":
                new_joy = new Joystick_XBox(old_joy.id);
                break;
            case "n64":
                new_joy = new Joystick_N64(old_joy.id);
                break;
            case "gcn":
                new_joy = new Joystick_GCN(old_joy.id);
                break;
            case "keyboard_left":
                new_joy = new Joystick_Keyboard(old_joy.id, 1);
                break;
            case "keyboard_right":
                new_joy = new Joystick_Keyboard(old_joy.id, 2);
                break;
            case "ps4":
                new_joy = new Joystick_PS4(old_joy.id);
                break;
            case "switchpro":
                new_joy = new Joystick_SwitchPro(old_joy.id);
                break;
        }
        if (new_joy != null)
        {
            // A keyboard given up goes back to the claimable pool.
            if(old_joy is Joystick_Keyboard)
            {
                inst.misc_pool.Add(old_joy);
            }

            // Removes pooled keyboards whose `type` matches the new one, so the same layout cannot
            // also be claimed by another player.
            if (new_joy is Joystick_Keyboard)
            {
                for(int i = 0; i < inst.misc_pool.Count; i++)
                {
                    Joystick joy = inst.misc_pool[i];
                    if(joy is Joystick_Keyboard && joy.type.Equals(new_joy.type))
                    {
                        inst.misc_pool.RemoveAt(i);
                        i--;
                    }
                }
            }
            inst.defined_players[player - 1] = new_joy;
        }
    }

    public static Joystick GetPlayerJoystick(int player)
    {
        if (!PlayerActive(player)) return null;
        return inst.defined_players[player - 1];
    }

    /// <summary>
    /// Only the first instance becomes the singleton. A later one destroys just this component, not
    /// its GameObject.
    /// </summary>
    private void Awake()
    {
        if (inst == null)
        {
            inst = this;
            Init();
        }
        else
        {
            Destroy(this);
        }
    }

    void Start()
    {
        string[] joys = Input.GetJoystickNames();
        for (int i = 0; i < joys.Length; i++)
        {
            Debug.Log("i " + i + "  " + joys[i]);
        }
    }


    /// <summary>
    /// Rebuilds the pools and clears all players, so every controller must be claimed again with
    /// Start.
    /// </summary>
    public static void Reset()
    {
        if(inst != null)
        {
            inst.Init();
        }
    }

    /// <summary>
    /// Builds 2 keyboard entries with ids and layouts 1 and 2, and 40 pad entries: 8 slots for each
    /// of five pad types.
    /// </summary>
    private void Init()
    {
        joystick_pool.Clear();
        misc_pool.Clear();
        defined_players.Clear();

        //some misc controllers with all inputs made for keyboards
        for (int i = 1; i <= 2; i++)
        {
            Joystick_Keyboard kb = new Joystick_Keyboard(i, i);
            kb.id = i;
            misc_pool.Add(kb);
        }

        for (int i = 1; i <= 8; i++)
        {
            Joystick_XBox xb = new Joystick_XBox(i);
            xb.id = i;
            joystick_pool.Add(xb);
        }

        for (int i = 1; i <= 8; i++)
        {
            Joystick_N64 n64 = new Joystick_N64(i);
            n64.id = i;
            joystick_pool.Add(n64);
        }

        for (int i = 1; i <= 8; i++)
        {
            Joystick_GCN gc = new Joystick_GCN(i);
            gc.id = i;
            joystick_pool.Add(gc);
        }

        for (int i = 1; i <= 8; i++)
        {
            Joystick_SwitchPro sp = new Joystick_SwitchPro(i);
            sp.id = i;
            joystick_pool.Add(sp);
        }

        for (int i = 1; i <= 8; i++)
        {
            Joystick_PS4 sp = new Joystick_PS4(i);
            sp.id = i;
            joystick_pool.Add(sp);
        }
    }



    private void Update()
    {
        
        
        // Pads claim by slot id, dropping every type for that slot; keyboards claim individually.
        SearchForJoystickBecomeActive(joystick_pool, true);
        SearchForJoystickBecomeActive(misc_pool, false);


        for (int i = 1; i < 9; i++)
        {
            for (int j = 0; j < 14; j++)
            {
                if (Input.GetKeyDown("joystick " + i + " button " + j))
                {
                    Debug.Log("joystick " + i + " button " + j);
                }
            }
        }


        for (int i = 1; i < 6; i++)
        {
            for (int j = 3; j <= 11; j++)
            {
                float th = Input.GetAxis("joystick " + i + " axis " + j);
            }
        }

        // Every pooled and claimed joystick is updated each frame, so edge queries like
        // `ButtonDown` stay current even before a player claims one.
        for (int i = 0; i < defined_players.Count; i++)
        {
            defined_players[i].Update();
        }

        for (int i = 0; i < joystick_pool.Count; i++)
        {
            joystick_pool[i].Update();
        }

        for(int i = 0; i < misc_pool.Count; i++)
        {
            misc_pool[i].Update();
        }

    }

    /// <summary>
    /// The OS name is read at index `id - 1`; it stays empty when fewer joysticks are reported,
    /// leaving `NameIsPossible` to decide.
    /// </summary>
    void SearchForJoystickBecomeActive(List<Joystick> joys, bool remove_others_with_matching_id)
    {
        for (int i = 0; i < joys.Count; i++)
        {
            string name = "";
            if (Input.GetJoystickNames().Length > (joys[i].id - 1))
            {
                name = Input.GetJoystickNames()[joys[i].id - 1];
            }
            // A candidate is claimed only on a Start press while its slot's name suits its type.
            if (joys[i].ButtonDown("Start") && joys[i].NameIsPossible(name))
            {
                Joystick j = joys[i];
                if (remove_others_with_matching_id)
                {
                    int check_id = joys[i].id;
                    for (int k = 0; k < joys.Count; k++)
                    {
                        if (joys[k].id == check_id)
                        {
                            // Among entries sharing the slot id, the last one that also has Start
                            // down and a matching name is the one added.
                            if(joys[k].ButtonDown("Start") && joys[k].NameIsPossible(name))
                            {
                                j = joys[k];
                            }
                            joys.RemoveAt(k);
                            // Keeps the outer index pointing at the same element after removing an
                            // entry at or before it.
                            if (k <= i) i--;
                            k--;
                        }
                    }
                }
                else
                {
                    joys.RemoveAt(i);
                    i--;
                }
                // No player limit is applied here.
                defined_players.Add(j);
            }
        }
    }

    /// <summary>
    /// False before any instance exists, for player numbers below 1, or above the player count.
    /// </summary>
    public static bool PlayerActive(int player)
    {
        if (inst == null) return false;
        if (player <= 0) return false;
        if (inst.defined_players.Count < player) return false;
        return true;
    }

    public static bool PlayerIsCPU(int player)
    {
        if (!PlayerActive(player)) return false;
        return inst.defined_players[player - 1] is Joystick_CPU;
    }

    public static bool ButtonDown(string button, int player)
    {
        if (!PlayerActive(player)) return false;
        return PlayerActive(player) && inst.defined_players[player - 1].ButtonDown(button);
    }
    public static bool ButtonHold(string button, int player)
    {
        if (!PlayerActive(player)) return false;
        return PlayerActive(player) && inst.defined_players[player - 1].ButtonHold(button);
    }
    public static bool ButtonUp(string button, int player)
    {
        if (!PlayerActive(player)) return false;
        return PlayerActive(player) && inst.defined_players[player - 1].ButtonUp(button);
    }
    /// <summary>
    /// Inactive players read as 0 on every axis.
    /// </summary>
    public static float Axis(string axis, int player)
    {
        if (!PlayerActive(player)) return 0;
        return inst.defined_players[player - 1].Axis(axis);
    }
}
