/*
 * Keeps the first Pool object alive across scene loads, destroying any later copy at Start.
 */
using UnityEngine;

public class Pool : MonoBehaviour {
	
	static bool isCreate;
	// Use this for initialization
	void Start () {
		if (!isCreate)
		{
			isCreate = true;
			DontDestroyOnLoad(this.gameObject);
		}
		else
			Destroy(this.gameObject);
	}
}
