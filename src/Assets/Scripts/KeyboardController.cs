/*
 * Escape quits at any time. Outside the main menu, space sends SwapPlace to the player object, and
 * q and w set GameOverB to true and false.
 */
using UnityEngine;

public class KeyboardController : MonoBehaviour {
	public GameObject 	playerController;
	private GameObject game;

	private bool mainmenu;

	// Use this for initialization
	void Start () {
		game = GameObject.Find ("Game");
	}
	
	// Update is called once per frame
	void Update () {
		if (Input.GetKeyDown(KeyCode.Escape)) {
			Application.Quit ();
		}
		// The menu state is re-read every frame.
		mainmenu = game.GetComponent<GameController> ().MainMenu;
		if (!mainmenu) {
			if (Input.GetKeyDown ("space") && playerController) {
				playerController.SendMessage ("SwapPlace");
			}
			if (Input.GetKeyDown ("q")) { game.GetComponent<GameController> ().GameOverB = true; }
			if (Input.GetKeyDown ("w")) { game.GetComponent<GameController> ().GameOverB = false; }
		}
	}
}
