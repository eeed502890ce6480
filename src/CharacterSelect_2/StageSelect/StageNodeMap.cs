/*
 * Samples the stage into points for AI navigation. In Awake it casts vertical lines across the top
 * edge of LifeBox every space_between_casts units and stores each Stage or PassableStage hit as a
 * node. Each node is kept relative to the collider it struck, so the node follows that collider if
 * it moves. ClosestNode does a linear search over the single instance's nodes.
 */
using System.Collections.Generic;
using UnityEngine;

public class StageNodeMap : MonoBehaviour
{
    public static StageNodeMap inst;

    public float space_between_casts = 0.5f;

    List<StageNode> nodes;

    public static StageNode ClosestNode(Vector2 pos)
    {
        if(inst == null)
        {
            return null;
        }
        // The first node always becomes the current best, so minDist starting at -1 never matters.
        // With no instance or no nodes the result is null.
        float minDist = -1;
        StageNode min = null;
        for(int i=0; i< inst.nodes.Count; i++)
        {
            float dist = (inst.nodes[i].Position() - pos).magnitude;
            if(dist < minDist || min == null)
            {
                min = inst.nodes[i];
                minDist = dist;
            }
        }

        return min;
    }

    void Awake()
    {
        inst = this;
        // MIN is the top-left corner of LifeBox and MAX the top-right. With a width of 20 and
        // spacing 0.5, this gives 41 downward casts.
        Vector2 MIN = LifeBox.CENTER + new Vector2(-LifeBox.DIMENSIONS.x / 2, LifeBox.DIMENSIONS.y / 2);
        Vector2 MAX = MIN + new Vector2(LifeBox.DIMENSIONS.x, 0);
        nodes = new List<StageNode>();

        Vector2 cast = MIN;
        int stageMask = LayerMask.GetMask("Stage", "PassableStage");
        while (cast.x <= MAX.x)
        {
            RaycastHit2D[] hit = Physics2D.LinecastAll(cast, cast + new Vector2(0, -LifeBox.DIMENSIONS.y), stageMask);
            for(int i=0; i< hit.Length; i++)
            {
                StageNode n = new StageNode();
                n.parent = hit[i].collider.transform;
                // Stores the hit in the collider's local space so Position() follows a moving
                // platform.
                n.localPosition = n.parent.transform.InverseTransformPoint(hit[i].point);
                nodes.Add(n);
            }
            cast.x += space_between_casts;
        }
    }

    void OnDrawGizmosSelected()
    {
        for(int i=0; nodes != null && i< nodes.Count; i++)
        {
            Gizmos.color = Color.green;
            Gizmos.DrawLine(nodes[i].Position(), nodes[i].Position() + Vector2.up * 0.5f);
        }
    }
}

public class StageNode
{
    public Transform parent;
    public Vector2 localPosition;

    public string type = "ground";

    public Vector2 Position()
    {
        return parent.TransformPoint(localPosition);
    }
}
