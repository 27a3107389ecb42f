/*
 * Start gathers each child tagged Ragdoll and disables its collider and gravity; EnableRagdoll
 * turns both back on, ignores contact with Collider and pushes each part.
 */
using UnityEngine;
using System.Collections.Generic;

public class CrashTestDummyController : MonoBehaviour {

	public List<GameObject> Children;
	public GameObject Collider;

	// Use this for initialization
	void Start () {
		Transform[] childTransforms = GetComponentsInChildren<Transform>();
		foreach (Transform child in childTransforms) {
			if(child.CompareTag("Ragdoll")){
				Children.Add(child.gameObject);
				child.gameObject.GetComponent<Collider>().enabled = false;
				child.gameObject.GetComponent<Rigidbody>().useGravity = false;
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void EnableRagdoll () {
		for (int i = 0; i < Children.Count; i++) {
			GameObject child = Children[i];
			child.gameObject.GetComponent<Collider>().enabled = true;
			child.gameObject.GetComponent<Rigidbody>().useGravity = true;
			Physics.IgnoreCollision(Collider.GetComponent<Collider>(), child.gameObject.GetComponent<Collider>());
			// Integer Random.Range gives 0 to 19, so y = 10 and z = 4 make a force of (0, 500,
			// 200).
			float x = Random.Range(0, 20);
			float y = Random.Range(0, 20);
			float z = Random.Range(0, 20);
			child.gameObject.GetComponent<Rigidbody>().AddForce (new Vector3 (0, y, z) * 50);
		}
	}
}
