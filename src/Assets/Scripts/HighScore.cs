/*
 * Serializable integer score that starts at zero.
 */
using UnityEngine;

[System.Serializable]
public class HighScore  {

	public int score;

	public HighScore () {
		score = 0;
	}
}
