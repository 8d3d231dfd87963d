/*
 * Animates a faucet's water stream according to StateOfFaucet, which Update applies each frame by
 * scaling and moving a child cylinder and switching a particle child and a fog child on or off.
 */
using UnityEngine;

public class FaucetStates : MonoBehaviour {
    public int stateOfFaucet;
    public enum State {Off, On, TurningOff};
    public State StateOfFaucet { get; set; }
    public float scaleSpeed;
    public float minX, maxX, minY, maxY;
    public float posY;
    private float posYStart;
    private Transform cylinGO, partGO, fogGO;
    // Use this for initialization
    void Awake () {
        // Children are taken by index, so the hierarchy must keep the cylinder, the particles and
        // the fog as its first three children, in that order.
        cylinGO = gameObject.transform.GetChild(0);
        partGO = gameObject.transform.GetChild(1);
        fogGO = gameObject.transform.GetChild(2);

        partGO.gameObject.SetActive(false);
        posYStart = cylinGO.localPosition.y;
    }
    void Update()
    {
        if (StateOfFaucet == State.Off)
        {
            cylinGO.localScale = new Vector3(minX, minY, cylinGO.localScale.z);
            cylinGO.localPosition = new Vector3(cylinGO.localPosition.x, posYStart, cylinGO.localPosition.z);
            partGO.gameObject.SetActive(false);
            fogGO.gameObject.SetActive(false);
            cylinGO.gameObject.SetActive(true);
        }

        if (StateOfFaucet == State.On)
        {
            // Height grows at twice the width's rate, and because the Lerp only approaches maxY,
            // particles appear once the height is within 1 of it: with maxY 5, above 4.
            cylinGO.localScale = new Vector3(Mathf.Lerp(cylinGO.localScale.x, maxX, Time.deltaTime * scaleSpeed), Mathf.Lerp(cylinGO.localScale.y, maxY, Time.deltaTime * (scaleSpeed * 2)), cylinGO.localScale.z);
            cylinGO.localPosition = new Vector3(cylinGO.localPosition.x, posYStart, cylinGO.localPosition.z);
            fogGO.gameObject.SetActive(true);
            if (cylinGO.localScale.y > maxY-1f)
            {
                partGO.gameObject.SetActive(true);
            }
        }

        if (StateOfFaucet == State.TurningOff)
        {
            cylinGO.localScale = new Vector3(Mathf.Lerp(cylinGO.localScale.x, minX, Time.deltaTime * scaleSpeed), Mathf.Lerp(cylinGO.localScale.y, minY, Time.deltaTime * scaleSpeed), cylinGO.localScale.z);
            cylinGO.localPosition = new Vector3(cylinGO.localPosition.x, Mathf.Lerp(cylinGO.localPosition.y, posY, Time.deltaTime * scaleSpeed), cylinGO.localPosition.z);
            // Below minY + 0.4 the stream counts as off and every child is hidden.
            if (cylinGO.localScale.y < minY + .4f)
            {
                partGO.gameObject.SetActive(false);
                cylinGO.gameObject.SetActive(false);
                fogGO.gameObject.SetActive(false);
            }
        }
    }
}
