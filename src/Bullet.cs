using UnityEngine;

/// <summary>
/// A tank's shell. It flies on its Rigidbody2D and ends on what stops it: a player shell breaks the
/// bricks it touches and kills enemies, an enemy shell hits the player. Water, trees and gifts let
/// it pass.
/// </summary>
public class Bullet : MonoBehaviour {
	public bool CanDestroyStone;
	public Direct Direct;
	public Enemy Owner;
	bool _end;

	/// <summary>
	/// Called on every spawn: the tag says who fired, and a reused shell starts afresh.
	/// </summary>
	public void SetTag(string tag) {
		this.tag = tag;
		Owner = null;
		_end = false;
	}

	void OnTriggerEnter2D(Collider2D collider) {
		bool fromPlayer = tag == "PlayerBullet";
		switch (collider.tag) {
			case "Brick":
				if (fromPlayer)
					collider.gameObject.SetActive(false);
				break;
			case "Stone":
				if (CanDestroyStone)
					collider.gameObject.SetActive(false);
				break;
			case "Wall":
				break;
			case "Enemy":
			case "EnemyBullet":
				if (!fromPlayer)
					return;
				if (collider.tag == "Enemy")
					collider.GetComponent<Enemy>().Kill();
				break;
			case "Player":
			case "PlayerBullet":
				if (fromPlayer)
					return;
				if (collider.tag == "Player") {
					var player = collider.GetComponent<Player>();
					player.StartCoroutine(player.KillPlayer());
				}
				break;
			default:
				return;
		}
		// Ends at the next step, so every brick touched in this one breaks too.
		_end = true;
	}

	void FixedUpdate() {
		if (!_end)
			return;
		if (tag == "PlayerBullet")
			ManagerController.Instance.Player1.DestroyBullet();
		gameObject.Recycle();
	}
}
