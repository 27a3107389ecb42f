/*
 * When startgenerating is set, Generate shuffles ObjectList, reshuffles once if the first entry
 * matches WorldGenerator.LastPiece, and parents a copy under this transform as the new LastPiece.
 * Update clears all children while GameOverB is true.
 */
using UnityEngine;

public class RoadObjects : MonoBehaviour {

	public GameObject[] ObjectList;
	public bool startgenerating = true;
	private bool generate;
	private GameObject player;
	private GameObject Game;
    private bool awake;

	// Use this for initialization
	void Start () {
        awake = true;
        Game = GameObject.Find ("Game");
		generate = Game.GetComponent<WorldGenerator> ().GenerateRoadObj;

	}
	void reset () {
		startgenerating = true;
	}
	void Generate () {
		GameObject last = Game.GetComponent<WorldGenerator> ().LastPiece;
		if (startgenerating) {
			startgenerating = false;
			Utils.Shuffle (ref ObjectList);
			if (ObjectList.Length > 0) {
				GameObject newObject = ObjectList [0];
                // Only one reshuffle is tried, so a single-entry list always repeats its piece.
                if (newObject == last) {
				  Debug.Log ("resufle");
				  Utils.Shuffle (ref ObjectList);
				  newObject = ObjectList [0];
				}
                GameObject temp = Instantiate(newObject);
                temp.transform.localRotation = Quaternion.identity;
                // With worldPositionStays false, the prefab's local offsets are kept relative to
                // this road piece.
                temp.transform.SetParent(transform, false);
				Game.GetComponent<WorldGenerator> ().LastPiece = newObject;
			}
		}
	}

	// Update is called once per frame
	void Update () {
		if (Game.GetComponent<GameController>().GameOverB) {
			foreach (Transform child in transform) {
				GameObject.Destroy(child.gameObject);
			}
		}
	}
}
