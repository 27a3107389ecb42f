/*
 * Drives global shader values for a bend and fog effect and for a game colour. Start sets the
 * initial globals, turns on the BEND_ON keyword and picks a first bend target from the shuffled
 * BendAnimation. Each frame, Update moves the colour along the gradient. While the player's speed
 * is above zero, it also steps three bend values toward their targets. When all three have
 * arrived, WaitAndStart waits two seconds and picks a new target. OnDisable turns the keyword off
 * and zeroes attenuate, spread and horizon.
 */
using UnityEngine;
using System.Collections;

public class BendControl : MonoBehaviour {
	public Gradient GameGradientColor;
	public Color GameColor;
	public Color FogColor;
	public float FogStart;
	public float FogEnd;
	public BendController[] BendAnimation;
	[System.Serializable]
	public struct BendController {
		public float HorzBend;
		public float VertBend;
		public float zDistBend;	
	}

	public float	attenuate	= 1;     
	public float	spread 		= 1;
    public float    horizonOffset;
	public float 	horizontalOffset;
    public Transform player;

	public float f_zbend = 20;

	private GameObject playerController;
	private bool horizontal	= false;
	private bool vertical	= false;

	private Vector2 startPos;

	public float f_vbend 	= 0f;
	public float f_hbend 	= 0f;
	private float f_vbend_new = 0f;
	private float f_hbend_new = 0f;
	private float f_zbend_new = 0f;

	private bool b_hbend = false;
	private bool b_vbend = false;
	private bool b_zbend = false;

	private bool newBend = false;

	private float colortime;

	void Start(){
		playerController = GameObject.Find("Player");
		Shader.EnableKeyword ("BEND_ON");
		Shader.SetGlobalFloat ("_HORIZON", player.position.z + horizonOffset);
		Shader.SetGlobalFloat ("_SPREAD", spread);
		Shader.SetGlobalFloat ("_HORIZONTALOFFSET", horizontalOffset);
		Shader.SetGlobalFloat ("_ATTENUATE", attenuate);
		Shader.SetGlobalColor ("_FOGCOLOR", FogColor);
		Shader.SetGlobalFloat ("_FOGSTART", FogStart);
		Shader.SetGlobalFloat ("_FOGEND", FogEnd);
		Shader.SetGlobalColor ("_GAMECOLOR", GameColor);
		Application.targetFrameRate = 60;
		GetNewBend ();
	}

	IEnumerator WaitAndStart(float waitTime) {
		// This is set before the wait so that Update starts no second coroutine during the two
		// seconds.
		newBend = true;
		yield return new WaitForSeconds(waitTime);
		GetNewBend ();
    }

	void GetNewBend(){
		// Element 0 after the shuffle becomes the target, so BendAnimation must hold at least one
		// entry.
		Utils.Shuffle<BendController> (ref BendAnimation);

		f_hbend_new = BendAnimation [0].HorzBend;
		f_vbend_new = BendAnimation [0].VertBend;
		f_zbend_new = BendAnimation [0].zDistBend;

		// Clearing these flags lets Update resume stepping toward the new target.
		b_hbend = false;
		b_vbend = false;
		b_zbend = false;
		newBend = false;
			
	}

	void Update(){

		// At 60 frames per second, the full gradient takes about 10000 frames, roughly 167
		// seconds, before it wraps to 0.
		colortime += 0.0001f;
		if (colortime > 1) {
			colortime = 0;
		} 
		GameColor = GameGradientColor.Evaluate(colortime);
		Shader.SetGlobalColor ("_GAMECOLOR", GameColor);

		// The direction is chosen fresh each frame by comparing the target with the current value.
		bool checkVbend = (f_vbend_new > f_vbend);
		bool checkHbend = (f_hbend_new > f_hbend);
		bool checkZbend = (f_zbend_new > f_zbend);

		float speed = playerController.GetComponent<PlayerController> ().PlayerSpeed;

		// Bending pauses whenever the player's speed is zero or less.
		if (!b_vbend & speed > 0) {

			if (checkVbend) {
				// The value steps 0.00001 per frame and is done once it passes the target,
				// overshooting by at most one step; moving 0.001 takes about 100 frames.
				f_vbend = f_vbend + 0.00001f;
				if (f_vbend > f_vbend_new) {
					b_vbend = true;
				}
			} else {
				f_vbend = f_vbend - 0.00001f;
				if (f_vbend < f_vbend_new) {
					b_vbend = true;
				}
			}

		}
		if (!b_hbend & speed > 0){

			if (checkHbend) {
				f_hbend = f_hbend + 0.00001f;
				if (f_hbend > f_hbend_new) {
					b_hbend = true;
				}
			} else {
				f_hbend = f_hbend - 0.00001f;
				if (f_hbend < f_hbend_new) {
					b_hbend = true;
				}

			}		
				
		}
		if (!b_zbend & speed > 0) {

			if (checkZbend) {

				// The z value moves much faster: going from the default 20 to 25 takes 200 frames.
				f_zbend = f_zbend + 0.025f;
				if (f_zbend > f_zbend_new) {
					b_zbend = true;
				}
			} 
			else {
				f_zbend = f_zbend - 0.025f;
				if (f_zbend < f_zbend_new) {
					b_zbend = true;
				}
			}
		}

		// A new target is scheduled only when all three values have arrived and no wait is already
		// pending.
		if (b_hbend == true && b_vbend == true && b_zbend == true && newBend == false) {
			StartCoroutine (WaitAndStart (2f));
		}

		// The mapping is h to horizontal offset, v to attenuate and z to spread.
		Shader.SetGlobalFloat ("_HORIZONTALOFFSET", f_hbend);
		Shader.SetGlobalFloat ("_ATTENUATE", f_vbend);
		Shader.SetGlobalFloat ("_SPREAD", f_zbend);

	}

	void OnDisable () {
		Shader.DisableKeyword ("BEND_ON");
		Shader.SetGlobalFloat ("_ATTENUATE", 0f);
		Shader.SetGlobalFloat ("_SPREAD", 0f);
		Shader.SetGlobalFloat ("_HORIZON", 0f);
		Shader.SetGlobalColor ("_FOGCOLOR", FogColor);
		Shader.SetGlobalColor ("_GAMECOLOR", GameColor);
	}
}
