/*
 * A selectable marker that fades away when its selection ends and tells FinalDoorScare to cue its
 * end doll. Enabling it turns it toward the player and starts a fade-in. The ISelectable callbacks
 * only change the material state, and Update animates the renderer's alpha and shader floats for
 * that state each frame. Once selected and faded out it deactivates itself, and OnDisable resets
 * the alpha so a later enable starts from 0.
 */
using UnityEngine;

public class FakeWaypoint : MonoBehaviour, ISelectable
{
	private MaterialState _State;
	
	#region Inspector Variables
	
	[SerializeField]
	GameObject _GlowGameObject;
	
	[SerializeField]
	Renderer _Renderer;

	[SerializeField]
	FinalDoorScare _FinalScare;
	
	#endregion
	
	#region Hidden Variables
	
	private float _MatMaxAlpha = .5f;
	private float _MatMinSlice = .23f;
	private float _MatMaxSlice = 1f;
	private float _MatMinBurn = .3f;
	private float _MatMaxBurn = .5f;
	private float _MatFadeOutSpeed = .8f;
	private float _MatFadeInSpeed = .8f;
	private float _MatIdleSpeed = .5f;
	private float _MatSliceSpeed = .6f;
		
	private bool selected;
		
	private float _MatCurrentAlpha;
	
	#endregion
	
	#region Public Variables
	
	public bool IsEnabled = true;
	
	#endregion
	
	#region
	public void OnEnable()
	{
		_State = MaterialState.FadingIn;
		
		// Flattening both positions to y = 0 keeps the facing a turn about the vertical axis only,
		// and the extra 90 degrees is added after the look rotation.
		Vector3 playerPos =  GameInstance.Instance.CurrentPlayer.gameObject.transform.position;
		playerPos.y = 0;
		
		Vector3 thisPos = transform.position;
		thisPos.y = 0;
		
		Vector3 direction =  playerPos - thisPos;
		direction.Normalize();
		
		transform.rotation = Quaternion.LookRotation(direction);
		
		transform.Rotate(Vector3.up, 90);
	}
	
	public void OnDisable()
	{
		_State = MaterialState.Disabled;
		_MatCurrentAlpha = 0;
		_GlowGameObject.SetActive(false);
	}
	
	public void OnSelected()
	{
		selected = true;
	}
	
	public void WhileSelected()
	{
		
	}
	
	public void OnUnSelected()
	{
		_State = MaterialState.FadingOut;
		GetComponent<Collider>().enabled = false;
		_FinalScare.CueEndDoll();
	}
	
	public void OnHighlighted()
	{
		_State = MaterialState.Highlighted;
		
		_GlowGameObject.SetActive(true);
	}
	
	public void WhileHighlighted()
	{
		
	}
	
	public void OnUnHighlighted()
	{
		_State = MaterialState.FadingIn;
		_GlowGameObject.SetActive(false);
	}
	
	#endregion
	
	private void Update()
	{
		Color col = _Renderer.material.color;
		col.a = _MatCurrentAlpha;
		
		switch (_State)
		{
		case MaterialState.Disabled:
			_MatCurrentAlpha = 0;
			break;
			
		case MaterialState.FadingIn:
		{
			// A Lerp by speed × deltaTime moves a share of the remaining gap each frame: at 0.8
			// and 60 fps that is about 1.3% toward 0.8, so the alpha eases in and never quite
			// arrives.
			_MatCurrentAlpha = Mathf.Lerp(_MatCurrentAlpha, .8f, (_MatFadeInSpeed * Time.deltaTime));
			_Renderer.material.color = col;
			
			float sliceAmount = _Renderer.material.GetFloat("_SliceAmount");
			
			float newAmount = Mathf.Lerp(sliceAmount, _MatMinSlice, (_MatSliceSpeed * Time.deltaTime));
			_Renderer.material.SetFloat("_SliceAmount", newAmount);
		}
			break;
			
		case MaterialState.FadingOut:
		{
			_MatCurrentAlpha = Mathf.Lerp(_MatCurrentAlpha, 0, (_MatFadeOutSpeed * Time.deltaTime));
			_Renderer.material.color = col;
			
			float sliceAmount = _Renderer.material.GetFloat("_SliceAmount");
			
			_Renderer.material.SetFloat("_SliceAmount", Mathf.Lerp(sliceAmount, _MatMaxSlice, (_MatSliceSpeed * Time.deltaTime)));
			
			// A Lerp toward 0 never reaches exactly 0, so a faded-out selection is put away just above it.
			if(selected && _MatCurrentAlpha < 0.01f)
			{
				this.gameObject.SetActive(false);
			}
		}
			break;
			
		case MaterialState.Highlighted:
		{
			col.a = _MatMaxAlpha;
			_Renderer.material.color = col;
			
			// PingPong on Time.time × 0.5 runs from 0 to 1 and back every 4 seconds, swinging
			// _BurnSize between 0.3 and 0.5; at Time.time 1 it is 0.4.
			float burnAmt = Mathf.Lerp(_MatMinBurn, _MatMaxBurn, (Mathf.PingPong((Time.time * _MatIdleSpeed), 1)/1));
			_Renderer.material.SetFloat("_BurnSize", burnAmt);
			
		}
			break;
			
		case MaterialState.LitUp:
		{
			_MatCurrentAlpha = Mathf.Lerp(_MatCurrentAlpha, 1, (1));
			_Renderer.material.color = col;
			
			float burnAmt = Mathf.Lerp(_MatMinBurn, _MatMaxBurn, (Mathf.PingPong((Time.time * _MatIdleSpeed), 1)/1));
			_Renderer.material.SetFloat("_BurnSize", burnAmt);
			
			_GlowGameObject.SetActive(true);
		}
			break;
		}
	}
	
    private enum MaterialState
    {
        Disabled,
        FadingIn,
        Highlighted,
        LitUp,
		FadingOut
    }

}
