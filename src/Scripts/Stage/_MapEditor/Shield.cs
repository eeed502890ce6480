using UnityEngine;

public class Shield : MonoBehaviour, CanHit
{
    private Fighter parent;

    private Collider2D col;
    // Start is called before the first frame update
    void Start()
    {
        col = GetComponent<Collider2D>();
        parent = FTools.GetComponentInParents<Fighter>(transform);
    }

    // Update is called once per frame
    void Update()
    {
        col.enabled = parent.shielding && parent.shieldAmount > 0;
    }

    public bool Hit(Hit h)
    {
        return parent.Hit(h);
    }
    public Collider2D Hitbox() { return col; }
    public Vector2 Ass() { return parent.Ass(); }
    public MoveStats GetMoveStats() { return parent.GetMoveStats(); }
    public Rigidbody2D Rig() { return parent.Rig(); }
}
