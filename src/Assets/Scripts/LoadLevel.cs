using UnityEngine;
using System.Collections;

public class LoadLevel : MonoBehaviour {

	public string leveltoload;
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	public void levelLoader() {
		StartCoroutine(customload());
	}
	IEnumerator customload() {
		AsyncOperation async = Application.LoadLevelAsync(leveltoload); 
		yield return async;
		Debug.Log ("Loading complete: "+leveltoload);
	}
}
