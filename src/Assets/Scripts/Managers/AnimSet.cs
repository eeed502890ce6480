using System.Collections.Generic;
using UnityEngine;

// Named sprite-frame animations played on this object's SpriteRenderer.
public class AnimSet : MonoBehaviour
{
    [System.Serializable]
    public class Anim
    {
        public string name;
        public Sprite[] frames = new Sprite[0];
        public float fps = 12f;
        public bool loop = true;
    }

    public List<Anim> anims = new List<Anim>();
    [HideInInspector]
    public bool done; // a non-looping animation has played its last frame

    private SpriteRenderer sr;
    private Anim current;
    private float t;

    void Awake()
    {
        sr = GetComponent<SpriteRenderer>();
    }

    // restart: play from the first frame even if this animation is already playing.
    public void SetAnimation(string name, bool restart = false)
    {
        Anim a = anims.Find(x => x.name == name);
        if (a == null || (a == current && !restart))
        {
            return;
        }
        current = a;
        t = 0f;
        Show();
    }

    void Update()
    {
        if (current != null)
        {
            t += Time.deltaTime;
            Show();
        }
    }

    void Show()
    {
        int n = current.frames.Length;
        int i = Mathf.FloorToInt(t * current.fps);
        done = !current.loop && i >= n;
        if (n > 0)
        {
            sr.sprite = current.frames[current.loop ? i % n : (i < n ? i : n - 1)];
        }
    }
}
