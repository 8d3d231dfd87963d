using UnityEngine;

public class InterrogationRoom_BlinkingRedLight : MonoBehaviour
{
	Renderer ren;

	public float blinkSpeed = 8.0f;
	public float illumMnt = 1.0f;
	
	// Use this for initialization
	void Start ()
	{
		ren = GetComponent<Renderer>();	
	}
	
	// Update is called once per frame
	void Update ()
	{
		// _Illum ping-pongs between 0.2 and illumMnt + 0.2. With the defaults that is 0.2 to 1.2.
		ren.material.SetFloat("_Illum", Mathf.PingPong(Time.time * blinkSpeed, illumMnt) + 0.2f);
	}
}
