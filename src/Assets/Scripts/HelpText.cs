using UnityEngine;

public class HelpText : MonoBehaviour {

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {

	}

	void Awake () {
		gameObject.GetComponent<Animator>().Play("helpText");
	}

	void OnEnable () {
		gameObject.GetComponent<Animator>().Play("helpText");
	}
}
