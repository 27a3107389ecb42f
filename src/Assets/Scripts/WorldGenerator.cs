using UnityEngine;

public class WorldGenerator : MonoBehaviour {

	public GameObject[] RoadPieces;
	public float PieceLength = 20f;
	public bool GenerateRoadObj = true;
	public GameObject LastPiece;

	private GameObject player;

	void Start () {
		player = GameObject.Find ("Player");
	}

	// The player stays at z 0: the road comes at it, and a piece that passed behind it goes back to the front
	void Update () {
		float dist = Time.deltaTime * player.GetComponent<PlayerController> ().PlayerSpeed;
		foreach (GameObject piece in RoadPieces) {
			Vector3 pos = piece.transform.position;
			pos.z -= dist;
			if (pos.z < -PieceLength) {
				pos.z += RoadPieces.Length * PieceLength;
				if (GenerateRoadObj) {
					piece.BroadcastMessage ("reset");
					piece.BroadcastMessage ("Generate");
				}
			}
			piece.transform.position = pos;
		}
	}
}
