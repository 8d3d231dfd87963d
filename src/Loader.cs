using UnityEngine;
using UnityEngine.SceneManagement;

public class Loader : MonoBehaviour
{
	// Use this for initialization
	void Start ()
    {
        // Replaces the current scene. The name must match a scene in the build settings.
        SceneManager.LoadScene("InterrogationRoom");
	}	
}
