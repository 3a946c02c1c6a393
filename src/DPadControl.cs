using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The on-screen d-pad's picture: Pressed is indexed by Direct.
/// </summary>
public class DPadControl : MonoBehaviour {
	public static DPadControl Instance;
	public Sprite Idle;
	public List<Sprite> Pressed;

	void Awake() {
		Instance = this;
	}

	public void Set(int direct) {
		GetComponent<Image>().sprite = Pressed[direct];
	}

	public void Reset() {
		GetComponent<Image>().sprite = Idle;
	}
}
