/*
 * Sorts trigger hits by color: with Red false, ObstacleBlue is collected and ObstacleRed is wrong,
 * and with Red true the roles swap. A collect destroys the piece, flashes CollectFX for 0.25 s,
 * adds a coin to the PlayerController on Player and plays the collect sound. A wrong hit moves and
 * tints WrongFX, shows it for 1 s, calls GameController.WrongPiece on Game, destroys the piece and
 * plays the error sound.
 */
using UnityEngine;
using System.Collections;

public class CollisionCheck : MonoBehaviour {

	public GameObject Collider;
	public GameObject CollectFX;
	public GameObject WrongFX;
	public bool Red;

	private GameObject player;
	private GameObject game;
	private GameObject playerRig;

	private AudioSource collect;
	private AudioSource error;

	// Use this for initialization
	void Start () {
		player = GameObject.Find ("Player");
		playerRig = GameObject.Find ("PlayerRig");
		game = GameObject.Find ("Game");
		// PlayerRig must carry at least two AudioSources: index 0 is the collect sound and index 1
		// the error sound.
		AudioSource[] sources = playerRig.GetComponents<AudioSource>();
		collect = sources [0];
		error = sources [1];

	}
	
	// Update is called once per frame
	void Update () {
			
	}

	IEnumerator WaitAndDestroy(float waitTime, GameObject obj) {
		yield return new WaitForSeconds(waitTime);
		Destroy (obj.gameObject);
	} 

	IEnumerator WaitAndDeactivate(float waitTime, GameObject obj){
		yield return new WaitForSeconds(waitTime);
		obj.SetActive(false);
	}

    void OnCollisionEnter(Collision collision){
	}

	void OnTriggerEnter(Collider other) {
		
		if (!Red) {
			if (other.GetComponent<Collider>().tag == "ObstacleBlue") {
				// The destroy runs after the coroutine's yield, not inside this callback, and the
				// isPlaying check keeps rapid collects from restarting the sound.
				StartCoroutine(WaitAndDestroy(0.0f, other.gameObject));
				CollectFX.SetActive(true);
				StartCoroutine(WaitAndDeactivate(0.25f, CollectFX));
				player.GetComponent<PlayerController>().CoinsCollected += 1;
				if (!collect.isPlaying) {
					collect.Play ();
				}
			}
			if (other.GetComponent<Collider>().tag == "ObstacleRed") {
				
				// Only x follows the obstacle, so the effect stays on its own y and z track.
				WrongFX.transform.position = new Vector3(other.transform.position.x, WrongFX.transform.position.y, WrongFX.transform.position.z);
				WrongFX.GetComponent<ParticleSystem>().startColor = new Color(1f,0.1f,0.1f,1f);
				WrongFX.SetActive(true);
				StartCoroutine(WaitAndDeactivate(1f, WrongFX));
				game.GetComponent<GameController>().WrongPiece();
				StartCoroutine(WaitAndDestroy(0.0f, other.gameObject));
				if (!error.isPlaying) {
					error.Play ();
				}
			}
		}
		else {
			if (other.GetComponent<Collider>().tag == "ObstacleBlue") {
				
				WrongFX.GetComponent<ParticleSystem>().startColor = new Color(0f,1f,1f,1f);
				WrongFX.transform.position = new Vector3(other.transform.position.x, WrongFX.transform.position.y, WrongFX.transform.position.z);
				WrongFX.SetActive(true);
				StartCoroutine(WaitAndDeactivate(1f, WrongFX));
				game.GetComponent<GameController>().WrongPiece();
				StartCoroutine(WaitAndDestroy(0.0f, other.gameObject));
				if (!error.isPlaying) {
					error.Play ();
				}
			}
			if (other.GetComponent<Collider>().tag == "ObstacleRed") {
				StartCoroutine(WaitAndDestroy(0.0f, other.gameObject));
				CollectFX.SetActive(true);
				StartCoroutine(WaitAndDeactivate(0.25f, CollectFX));
				player.GetComponent<PlayerController>().CoinsCollected += 1;
				if (!collect.isPlaying) {
					collect.Play ();
				}
			}
		}
	}

}
