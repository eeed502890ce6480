/*
 * Keeps character-select state in step across a networked session. Update advances timed
 * enumerators by hand each frame. While a CharSelect exists, the character-select routine
 * serialises joystick slots, character names, hand positions and player boxes to JSON every
 * t_sync_characterselect seconds. SendJSON routes each message to the server as a Command from a
 * client, or to every client as a ClientRpc from the server. ReceiveJSON decodes the message by
 * its type name and applies it only to players that PlayerIsLocal reports as not local.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class NetPlayer : NetworkBehaviour
{
    private void Awake()
    {
        UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
    }

    private void Start()
    {
        this.rtns.Add(this.SyncFighterRtn());
        this.rtns.Add(this.SyncCharSelectRtn());
    }

    /// <summary>
    /// The routines are stepped here instead of being started as Unity coroutines, so their yielded
    /// values are ignored and each yield simply waits one frame.
    /// </summary>
    private void Update()
    {
        for (int i = 0; i < this.rtns.Count; i++)
        {
            this.rtns[i].MoveNext();
        }
    }

    private IEnumerator SyncFighterRtn()
    {
        for (;;)
        {
            for (float t = this.t_sync_fighter; t > 0f; t -= Time.deltaTime)
            {
                yield return 1;
            }
        }
    }

    private IEnumerator SyncCharSelectRtn()
    {
        for (;;)
        {
            // Each pass waits out the interval by subtracting frame time, then sends a full
            // snapshot; nothing is sent while CharSelect.inst is null.
            for (float t = this.t_sync_characterselect; t > 0f; t -= Time.deltaTime)
            {
                yield return 1;
            }
            if (CharSelect.inst != null)
            {
                List<Joystick> connectedJoysticks = JoystickManager.GetConnectedJoysticks();
                for (int i = 0; i < connectedJoysticks.Count; i++)
                {
                    // A local joystick gets a network id once, from playerControllerId plus its
                    // own id, and a non-negative id is kept.
                    if (!connectedJoysticks[i].type.Equals("remote") && connectedJoysticks[i].nid < 0)
                    {
                        connectedJoysticks[i].nid = base.playerControllerId + connectedJoysticks[i].id;
                    }
                }
                NetPlayer.SyncCharSelect syncCharSelect = new NetPlayer.SyncCharSelect();
                syncCharSelect.charNames = FFF.charNames;
                syncCharSelect.joystickTypes = new string[JoystickManager.NumPlayers()];
                syncCharSelect.joystickNids = new int[JoystickManager.NumPlayers()];
                // Both arrays are sized by NumPlayers() and filled from the connected list by the
                // same index.
                for (int j = 0; j < syncCharSelect.joystickTypes.Length; j++)
                {
                    syncCharSelect.joystickTypes[j] = JoystickManager.GetConnectedJoysticks()[j].type;
                    syncCharSelect.joystickNids[j] = JoystickManager.GetConnectedJoysticks()[j].nid;
                }
                this.SendJSON("SyncCharSelect", JsonUtility.ToJson(syncCharSelect));
                // Each hand and each player box goes out as its own message, so a receiver applies
                // them independently.
                for (int k = 0; k < Hand.allHands.Count; k++)
                {
                    NetPlayer.SyncHand syncHand = new NetPlayer.SyncHand();
                    syncHand.id = Hand.allHands[k].playerNum;
                    syncHand.pos = Hand.allHands[k].transform.position;
                    this.SendJSON("SyncHand", JsonUtility.ToJson(syncHand));
                }
                for (int l = 0; l < PlayerSelectBox.allPlayers.Count; l++)
                {
                    NetPlayer.SyncPlayerBox syncPlayerBox = new NetPlayer.SyncPlayerBox();
                    syncPlayerBox.playerNum = PlayerSelectBox.allPlayers[l].playerNum;
                    syncPlayerBox.charString = PlayerSelectBox.allPlayers[l].charString;
                    syncPlayerBox.tag = FFF.tags[PlayerSelectBox.allPlayers[l].playerNum];
                    this.SendJSON("SyncPlayerBox", JsonUtility.ToJson(syncPlayerBox));
                }
            }
        }
    }

    private void SendJSON(string typ, string js)
    {
        // A client reaches the server only through a Command, and the server reaches every client
        // through a ClientRpc.
        if (!base.isServer)
        {
            this.CmdJSON(typ, js);
            return;
        }
        this.RpcJSON(typ, js);
    }

    [ClientRpc]
    private void RpcJSON(string typ, string js)
    {
        // On a host the server is also a client, so without this check the host would reapply its
        // own broadcast.
        if (base.isServer)
        {
            return;
        }
        this.ReceiveJSON(typ, js, false);
    }

    [Command]
    private void CmdJSON(string typ, string js)
    {
        if (!base.isServer)
        {
            return;
        }
        // host is true here because the message came from a client through a Command.
        this.ReceiveJSON(typ, js, true);
    }

    private void ReceiveJSON(string typ, string js, bool host)
    {
        if (typ == "SyncCharSelect")
        {
            this.DoSyncCharSelect(JsonUtility.FromJson<NetPlayer.SyncCharSelect>(js), host);
            return;
        }
        if (typ == "SyncHand")
        {
            this.DoSyncHand(JsonUtility.FromJson<NetPlayer.SyncHand>(js), host);
            return;
        }
        if (typ != "SyncPlayerBox")
        {
            return;
        }
        this.DoSyncPlayerBox(JsonUtility.FromJson<NetPlayer.SyncPlayerBox>(js), host);
    }

    public static bool PlayerIsLocal(int p)
    {
        // Player numbers are 1-based into the connected joystick list. A number of 0 or below, a
        // number past the list, or any slot not holding a Joystick_Remote counts as local; for
        // example, p = 2 is remote only if joystick index 1 is a Joystick_Remote.
        return p <= 0 || (JoystickManager.GetConnectedJoysticks().Count <= p - 1 || !(JoystickManager.GetConnectedJoysticks()[p - 1] is Joystick_Remote));
    }

    private void DoSyncPlayerBox(NetPlayer.SyncPlayerBox spb, bool host)
    {
        if (NetPlayer.PlayerIsLocal(spb.playerNum))
        {
            return;
        }
        for (int i = 0; i < PlayerSelectBox.allPlayers.Count; i++)
        {
            PlayerSelectBox playerSelectBox = PlayerSelectBox.allPlayers[i];
            if (playerSelectBox.playerNum == spb.playerNum)
            {
                playerSelectBox.charString = spb.charString;
                FFF.tags[spb.playerNum] = spb.tag;
            }
        }
    }

    private void DoSyncCharSelect(NetPlayer.SyncCharSelect scs, bool host)
    {
        // Guarantees at least five name slots before indexing by the player index that
        // ConnectRemote returns.
        if (FFF.charNames == null || FFF.charNames.Length < 5)
        {
            FFF.charNames = new string[5];
        }
        for (int i = 0; i < scs.joystickTypes.Length; i++)
        {
            int authoritativeIndex = -1;
            // The host passes −1 as the third argument, while a client passes the sender's slot
            // index i.
            if (!host)
            {
                authoritativeIndex = i;
            }
            int playerIndex = JoystickManager.ConnectRemote(scs.joystickNids[i], scs.joystickTypes[i], authoritativeIndex);
            // A negative player index or a shorter name array skips the name copy for that slot.
            if (playerIndex >= 0 && scs.charNames != null && scs.charNames.Length > i)
            {
                FFF.charNames[playerIndex] = scs.charNames[i];
            }
        }
    }

    private void DoSyncHand(NetPlayer.SyncHand sh, bool host)
    {
        Debug.Log(" sh " + sh.id + " pos " + sh.pos + NetPlayer.PlayerIsLocal(sh.id));
        if (NetPlayer.PlayerIsLocal(sh.id))
        {
            return;
        }
        // Only the first hand with a matching playerNum is moved.
        for (int i = 0; i < Hand.allHands.Count; i++)
        {
            if (Hand.allHands[i].playerNum == sh.id)
            {
                Hand.allHands[i].transform.position = sh.pos;
                return;
            }
        }
    }

    public float t_sync_fighter = 0.1f;

    public float t_sync_characterselect = 0.1f;

    private List<IEnumerator> rtns = new List<IEnumerator>();

    [Serializable]
    private class SyncCharSelect
    {
        public SyncCharSelect()
        {
        }

        public string[] charNames;

        public string[] joystickTypes;

        public int[] joystickNids;
    }

    [Serializable]
    private class SyncHand
    {
        public SyncHand()
        {
        }

        public int id;

        public Vector2 pos;
    }

    [Serializable]
    private class SyncPlayerBox
    {
        public SyncPlayerBox()
        {
        }

        public int playerNum;

        public string charString;

        public string tag;
    }

    [Serializable]
    private class SyncControl
    {
        public SyncControl()
        {
        }

        public int nid;

        public string axis;

        public float value;
    }
}
