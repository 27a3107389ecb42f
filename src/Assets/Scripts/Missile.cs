/*
 * Moves a missile forward at half the player's per-step distance, at a fixed height of 1, and
 * destroys it after one second. Hitting a Destroyable trigger spawns hitFX and destroys both
 * objects.
 */
using UnityEngine;
using System.Collections;

public class Missile : MonoBehaviour {

	private float speed;
	private GameObject player;
	public GameObject hitFX;

	// Use this for initialization
	void Start () {

		player = GameObject.Find ("Player");
		StartCoroutine (die (1f));
	}
	IEnumerator die(float waitTime){
		yield return new WaitForSeconds(waitTime);
		Destroy(gameObject);
	}
	
	void FixedUpdate () {
	
		speed = player.GetComponent<PlayerController> ().PlayerSpeed;
		// Rounded to tenths: speed 20 with a 0.02 step gives 0.4, so the missile moves 0.2.
		float dist = Mathf.Round (Time.deltaTime * speed * 10f)/10f;
		transform.position = new Vector3(transform.position.x, 1f, transform.position.z + dist/2f);
	}


	//Called when particle hits something
	void OnTriggerEnter(Collider other) 
	{
		if(other.GetComponent<Collider>().tag == "Destroyable")
		{
			Vector3 loc = gameObject.transform.position;
			Instantiate(hitFX, loc, Quaternion.identity);
			Destroy (other.gameObject);
			Destroy (this.gameObject);
		}
	}
}
