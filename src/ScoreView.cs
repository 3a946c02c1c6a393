/*
 * Floating score label: SetInfor sets its text and position, and every enable hides it again after
 * one second.
 */
using UnityEngine;

public class ScoreView : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		gameObject.GetComponent<MeshRenderer>().sortingOrder = 3;
	}

	void OnEnable ()
	{
		Invoke("Hide", 1);
	}

	void Hide()
	{
		gameObject.SetActive(false);
	}
	
	public void SetInfor(Vector2 pos, int score)
	{
		GetComponent<TextMesh>().text = score.ToString();
		transform.position = pos;
	}
	
}
