using UnityEngine;
using UnityEngine.SceneManagement;

public class ConceptTitleCard : MonoBehaviour
{
    public string scene_to_load = "";

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Return loads the configured scene.
        if(Input.GetKeyDown(KeyCode.Return))
        {
            SceneManager.LoadScene(scene_to_load);
            // Disabled so further presses before the scene switches don't load it again.
            enabled = false;
        }
    }
}
