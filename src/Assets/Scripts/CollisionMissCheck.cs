/*
 * Catches pieces that get past the player: any entering object is destroyed after a yield,
 * GameController.MissedPiece is then called on Game, and this object's sound plays at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CollisionMissCheck : MonoBehaviour {

	private GameObject player;
    private GameObject Game;

	// Use this for initialization
	void Start () {
		player = GameObject.Find ("Player");
		Game = GameObject.Find ("Game");
	}
	
	// Update is called once per frame
	void Update () {
			
	}

	IEnumerator WaitAndDestroy(float waitTime, GameObject obj) {
		yield return new WaitForSeconds(waitTime);
		Destroy (obj.gameObject);
		Game.GetComponent<GameController>().MissedPiece();
	} 

	IEnumerator WaitAndDeactivate(float waitTime, GameObject obj){
		yield return new WaitForSeconds(waitTime);
		obj.SetActive(false);
	}

	void OnCollisionEnter(Collision collision){
	}

	void OnTriggerEnter(Collider other) {
		// No tag is checked, so every entering collider counts as a miss.
		StartCoroutine (WaitAndDestroy (0f, other.gameObject));
		gameObject.GetComponent<AudioSource> ().Play ();
	}

}
