using UnityEngine;

public class ScreenFadeManager : MonoBehaviour {
	//needs to be static so it can be accessed from any script
	private static ScreenFadeManager instance;
	//the current state of the fader:
	//disabled - can be invisible, but more likely a clear, transparent image is on screen (alpha set to 0)
	//FadeIn - the screen is turning black
	//FadeOut - the screen is turning clear on top of some other scene
	public enum FadeState{
		Disabled,FadeIn,FadeOut
	}

	FadeState state = FadeState.Disabled;
	//This is the GUI texture that will fill the screen. It should have one state, set to black
	GUITexture screentint;
	//the time that the fade has been running
	float timer;
	//the duration (in seconds) of the fade in or out
	float duration = 1f;
	//the alpha (transparency) value of the black image
	float alpha;

	//needed to make sure the end of scene event is only called once
	bool endScene;

	AsyncOperation 	_LevelLoadASync;
	public string 	levelName;

	void Awake(){
		//handle the singleton's static accessor
		if (instance == null) {
			instance = this;
		}else{
			// Only this component is destroyed, not its GameObject, so a duplicate fader's
			// GUITexture stays in the scene.
			Destroy (this);
		}
		screentint = GetComponent<GUITexture>();
	}

	void Start(){
		SetToColor (Color.black);
		// The scene starts fully black and fades to clear over the duration, 1 second by default.
		FadeOut ();
	}

	void Update (){

		switch(state){
		//Fade in
		case FadeState.FadeIn:
			if(timer<duration){
				//the timer is still counting...
				timer += Time.deltaTime;
				//now work out the alpha effect from the elapsed fraction
				alpha = timer/duration;
				//and use it to set the texture's transparency
				screentint.color = new Color(screentint.color.r, screentint.color.g, screentint.color.b, alpha);
			}else{
				//when the timer is up, set everything to be sure to be sure...
				timer = duration;
				// The last frame can overshoot the duration, so alpha is clamped to exactly 1 once
				// the timer is up.
				alpha = 1f;
				screentint.color = new Color(screentint.color.r, screentint.color.g, screentint.color.b, alpha);
				//and set it to disabled
				state = FadeState.Disabled;

				// The scene is allowed to activate only after the screen is fully black, so the
				// switch is hidden.
				endScene = true;
			}
			break;
			
		case FadeState.FadeOut:
			//fade out is the same, except in reverse
			if(timer>0){
				timer -= Time.deltaTime;
				alpha = timer/duration;
				screentint.color = new Color (screentint.color.r, screentint.color.g, screentint.color.b, alpha);
			}else{
				alpha = 0f;
				screentint.color = new Color (screentint.color.r, screentint.color.g, screentint.color.b, alpha);
				timer = 0;
				state = FadeState.Disabled;
			}
			break;
		}

		// This flag is set only by the fade-in branch; a fade started by FadeIn() with no End()
		// call reaches here with no load operation set.
		if (endScene == true) {
			if (_LevelLoadASync != null) {
				_LevelLoadASync.allowSceneActivation = true;
			}
			endScene = false;
		}
	}

	/// <summary>
	/// The caller's load operation is activated when this fade to black completes. Its timer is not
	/// reset, so it continues from wherever the last fade left it.
	/// </summary>
	public void End (AsyncOperation loadLevel){
		_LevelLoadASync = loadLevel;
		state = FadeState.FadeIn;
	}

	//sets the alpha of the image to 0 (fully clear), then it fades in to black
	public void FadeIn(){
		timer = 0;
		alpha = 0;
		screentint.color = new Color (screentint.color.r, screentint.color.g, screentint.color.b, alpha);
		state = FadeState.FadeIn;
	}

	//sets the alpha of the image to 1 (fully black), then it fades out to clear
	public void FadeOut(){
		// The timer counts down from the full duration, so alpha drops from 1 to 0.
		timer = duration;
		alpha = 1;
		screentint.color = new Color (screentint.color.r, screentint.color.g, screentint.color.b, alpha);
		state = FadeState.FadeOut;
	}

	//instantly fades the texture to whatever iteratation of black you want
	public void SetToColor(Color newColor){
		// Setting the state to Disabled stops any running fade from overwriting this colour on the
		// next frame.
		screentint.color = newColor;
		state = FadeState.Disabled;
	}

	public FadeState State{
		get{ return state; }
	}
	
	public float Duration{
		get{ return duration; }
		set{ duration = value; }
	}
	
	//the externally accessible instance of this singleton
	public static ScreenFadeManager main{
		get { return instance; }
	}
}
