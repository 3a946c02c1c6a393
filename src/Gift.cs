using UnityEngine;

/// <summary>
/// The power-up on the map. IdGift picks the effect in Player.OnTriggerEnter2D.
/// </summary>
public class Gift : MonoBehaviour {
	public int IdGift;

	public void SetType(int type) {
		IdGift = type;
		GetComponent<SpriteRenderer>().sprite = ManagerController.Instance.ImgsGift[type];
	}
}
