/*
 * Moves the runner between lanes at x -2.5, 0 and 2.5, tracked by playerPos -1, 0 and 1. Update
 * eases toward MovePos and adds to Distance unless HitWall is set. Jumps and SwapPlace share one
 * CanJump lock that reopens after JumpAirTime. MoveFast doubles PlayerSpeed and plays speedlines
 * for one second, then halves the speed again.
 */
using UnityEngine;
using System.Collections;

public class PlayerController : MonoBehaviour {
	
	public int 			JumpHeight = 250;
	public float 		JumpAirTime = 0.75f;
	public float 		PlayerSpeed = 20f;
	public float 		smoothFactor = 20;
	public Animator 	PlayerAnimator;
	public GameObject 	speedlines;
	public float 		Distance = 0;
	public int 			CoinsCollected = 0;

	private Animator 		anim;
	private GameObject 		gameObj;
	private bool 			CanJump = true;
	public 	bool			HitWall;
	public GameObject movementParticles;

	private int playerPos = 0;
	private Vector3 MovePos;


	void Start () {
		gameObj = GameObject.Find ("Game");
		anim = PlayerAnimator;
	}

	void Update () {
		if (!HitWall) {
			// The factor deltaTime * smoothFactor, e.g. 0.016 * 20 = 0.32, closes about a third of
			// the gap each frame at 60 fps.
			transform.position = Vector3.Lerp (transform.position, MovePos, Time.deltaTime * smoothFactor);
			updateDistance ();
		}
	}

	void updateDistance () {
		Distance += Time.smoothDeltaTime * PlayerSpeed;
	}

	public void MoveFast () {
		// While the boost runs, a second call does nothing, so speed goes from 20 to 40 and back
		// to 20 rather than compounding.
		if (!speedlines.GetComponent<ParticleSystem> ().isPlaying) {
			speedlines.GetComponent<ParticleSystem> ().Play ();
			PlayerSpeed = PlayerSpeed * 2;
			StartCoroutine(WaitAndStop(1f));
		}
	}

	public void PlayerJump () {
		if(CanJump) {
			CanJump = false;
			StartCoroutine(JumpWait(JumpAirTime));
		}
	}
		
	IEnumerator JumpWait(float waitTime) {
		yield return new WaitForSeconds(waitTime);
		CanJump = true;
	}

	IEnumerator WaitAndStop(float waitTime) {
		yield return new WaitForSeconds(waitTime);
		speedlines.GetComponent<ParticleSystem> ().Stop();
		PlayerSpeed = PlayerSpeed / 2;
	}

	public void SwapPlace () {
		if (CanJump) {

				// From lane 0 or 1 the player is centered; from lane -1 nothing plays, but CanJump
				// is still locked below.
				if (playerPos == 0) {
					anim.Play("rotateOnce");
					MovePos = new Vector3 (0f, 0f, 0f);
					playerPos = 1;
					gameObject.GetComponent<AudioSource>().Play();
				} else {
					if (playerPos == 1) {
						anim.Play("rotateTwice");
						MovePos = new Vector3 (0f, 0f, 0f);
						playerPos = 0;
						gameObject.GetComponent<AudioSource>().Play();
					}
				}
			
				CanJump = false;
				StartCoroutine (JumpWait (JumpAirTime));
		}
	}

	public void moveLeft () {
		if (playerPos == 1) {
			anim.Play("player_left");
			MovePos = new Vector3 (0f, 0f, 0f);
			playerPos = 0;
		} else {
			if (playerPos == 0) {
				anim.Play("player_left");
				MovePos = new Vector3 (-2.5f, 0f, 0f);
				playerPos = -1;
			} else {
				if (playerPos == (-1)) {
					//do nothing
				}
			}
		}
	}

	public void moveRight () {
		if (playerPos == 1) {
			//do nothing
		} else {
			if (playerPos == 0) {
				anim.Play("player_right");
				MovePos = new Vector3 (2.5f, 0f, 0f);
				playerPos = 1;
			} else {
				if (playerPos == (-1)) {
						anim.Play("player_right");
						MovePos = new Vector3 (0f, 0f, 0f);
						playerPos = 0;
				}
			}

		}

	}
}
