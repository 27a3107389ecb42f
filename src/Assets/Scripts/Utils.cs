using UnityEngine;

public static class Utils {

	// Shuffles the array in place (Fisher-Yates), so that its entry [0] is a random pick
	public static void Shuffle<T> (ref T[] array) {
		for (int i = array.Length - 1; i > 0; i--) {
			int j = Random.Range (0, i + 1);
			T temp = array [i];
			array [i] = array [j];
			array [j] = temp;
		}
	}
}
