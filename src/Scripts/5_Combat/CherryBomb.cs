/*
 * Counts four seconds down from spawn and plays the child "flash" animation for the last second.
 * At zero it spawns the bomb explosion hitbox at its own position and destroys itself.
 */
using UnityEngine;

public class CherryBomb : MonoBehaviour
{

    private float timer = 4f;

    // Update is called once per frame
    void Update()
    {
        timer -= Time.deltaTime;
        if(timer < 1f)
        {
            GetComponentInChildren<AnimSet>().SetAnimation("flash", false);
            if(timer <= 0f)
            {
                Explode();
            }
        }
    }

    public void Explode()
    {
        FTools.Create("Hitboxes/Goblin Bomb Explosion").transform.position = transform.position;
        Destroy(gameObject);
    }
}
