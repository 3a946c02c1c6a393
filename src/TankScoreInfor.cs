using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Holds score and tank-count labels; this class never writes them.
/// </summary>
public class TankScoreInfor : MonoBehaviour {

	public Text Score;
	public Text Tank;
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
