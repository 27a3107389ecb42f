/*
 * Serializable holder of a new HighScore, plus a static current slot.
 */
using UnityEngine;

[System.Serializable]
public class Game {

	public static Game current;
	public HighScore score;

	public Game () {
		score = new HighScore ();
	}

}
