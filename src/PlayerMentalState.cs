using UnityEngine;

/// <summary>
/// Declares only the State values; Start and Update do nothing.
/// </summary>
public class PlayerMentalState : MonoBehaviour
{
    public enum State
    {
        Exploring,
        Scared,
        Excited
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
