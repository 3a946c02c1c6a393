using UnityEngine;

/// <summary>
/// Stub for video ads; its Start and Update are empty.
/// </summary>
public class UnityVideoAds : MonoBehaviour {
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
