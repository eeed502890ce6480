/*
 * On Start, when spawnImmediately is set, loads a fighter prefab from Resources under
 * Characters/Spawn, places it at this point and assigns it playerNum. The fighter name is
 * override_spawn_fighter, or the FFF.charNames entry when that is empty.
 */
using UnityEngine;

public class SpawnPoint : MonoBehaviour
{
    public int playerNum = 1;
    public string override_spawn_fighter = "";
    public bool spawnImmediately = true;

    void Start()
    {
        if(spawnImmediately)
        {
            Spawn();
        }
    }

    void Spawn()
    {
        string s = override_spawn_fighter;
        if(FFF.charNames == null)
        {
            return;
        }
        if(s.Equals(""))
        {
            s = FFF.charNames[playerNum];
        }
        if(s != null && s.Length > 0 && s != "")
        {
            GameObject n = Instantiate(Resources.Load<GameObject>("Characters/Spawn/" + s.ToLower()),
                transform.position, Quaternion.identity);
            n.GetComponent<Fighter>().player = playerNum;
        }
    }
}
