/*
 * Fills the background at startup with 99 copies of the stage, each farther along z, higher and
 * darker, then hides the template.
 */
using UnityEngine;

public class SouthAtlantic_EndlessBG : MonoBehaviour
{

    public GameObject stage;
    int num = 100;
    float d = 100;
    void Awake()
    {
        float c = 0.20f;
        for (int i=1; i<num; i++)
        {
            c -= 0.01f;
            GameObject p = Instantiate(stage);
            // For i=10 the copy sits at y=3 and z=1000, moved by a random x/y offset of up to 1
            // unit.
            p.transform.position = new Vector3(0, i * i * 0.03f, d * i) + (Vector3)Random.insideUnitCircle * (i * 0.1f);

            Material u = null;
            foreach(MeshRenderer m in p.GetComponentsInChildren<MeshRenderer>())
            {
                
                if(u == null)
                {
                    u = new Material(m.material);
                    u.SetColor("_Color", new Color(c, c, c, 1));
                }
                m.material = u;
            }
        }
        stage.SetActive(false);
    }
}
