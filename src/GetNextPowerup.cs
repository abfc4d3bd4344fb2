using UnityEngine;
using UnityEngine.SceneManagement;

public class GetNextPowerup : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Pass-through scene. It unlocks the next powerup and moves straight on to the next scene
        // in the list.
        Data.EnableNextPowerup();
        SceneManager.LoadScene(Data.GetNextScene());
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
