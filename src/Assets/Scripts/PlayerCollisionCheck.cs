using UnityEngine;
using System.Collections;

public class PlayerCollisionCheck : MonoBehaviour {

	public GameObject hitFX;

	private GameObject player;
	// Use this for initialization
	void Start () {
		player = GameObject.Find ("Player");
	}
	
	// Update is called once per frame
	void Update () {
			
	}

	IEnumerator WaitAndDestroy(float waitTime, GameObject obj) {
		yield return new WaitForSeconds(waitTime);
		Destroy (obj.gameObject);
	} 

	//Called when there is a physical collision
	void OnCollisionEnter(Collision collision) 
	{
		switch (collision.collider.tag){
		case "wall":
			player.SendMessage("EnableRagdoll");
		break;

		}
	}

	//Called when there is a trigger collision
	void OnTriggerEnter(Collider other) {
		if (other.GetComponent<Collider>().tag == "Coin") {
			other.GetComponent<Collider>().enabled = false;
			player.GetComponent<PlayerController>().CoinsCollected += 1;
			Destroy(other.gameObject);
		}
		if (other.GetComponent<Collider>().tag == "Destroyable") {
			Vector3 loc = other.transform.position;
			Instantiate(hitFX, loc, Quaternion.identity);
			Destroy(other.gameObject);
		}
		if (other.GetComponent<Collider>().tag == "GasCanister") {
			player.SendMessage("MoveFast");
			Destroy(other.gameObject);
		}
	}
}
