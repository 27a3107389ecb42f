/*
 * Tracks the loudness of the audio passing through this object and scales the width of two UI
 * rects by it. Start records their original sizes. OnAudioFilterRead updates amp on the audio
 * thread, and FixedUpdate applies it as a width multiplier.
 */
using UnityEngine;

public class GetVolume : MonoBehaviour {

	public GameObject rightAudio;
	public GameObject leftAudio;
	private GameObject player;
	private float[] smooth = new float[2];
	private float amp;
	private Vector2 leftx;
	private Vector2 rightx;

	void Start () {
		player = GameObject.Find ("Player");
		rightx = rightAudio.transform.GetComponent<RectTransform>().sizeDelta;
		leftx = leftAudio.transform.GetComponent<RectTransform>().sizeDelta;
		for (int i = 0; i < 2; i++) {
			smooth [i] = 0f;
		}
	}

	void FixedUpdate() {
		rightAudio.transform.GetComponent<RectTransform>().sizeDelta = new Vector2 (rightx.x * amp, rightx.y);
		leftAudio.transform.GetComponent<RectTransform>().sizeDelta = new Vector2 (leftx.x * amp, leftx.y);
			
	}
		
	void OnAudioFilterRead(float[] data, int channels) {

		// Only the first channel's sample of each frame is read.
		for (int i = 0; i < data.Length; i += channels ) { 
			float abs = Mathf.Abs (data [i]);
			// This is a one-pole smoother: each sample contributes 1% and the previous level 99%,
			// and the result is then multiplied by 7.
			smooth [0] = 0.01f * abs + 0.99f * smooth [1]; 
			amp = smooth [0] * 7f; 
			smooth [1] = smooth [0];
		}
	}
}
