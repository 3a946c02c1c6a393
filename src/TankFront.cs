using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Trigger on a child in front of a tank, two blocks deep and as wide as the tank. It keeps the
/// tank's contact list (Player._collitions or Enemy._colliders) to what blocks the next step.
/// </summary>
public class TankFront : MonoBehaviour {
	static readonly List<string> Blocking = new List<string> { "Brick", "Stone", "Water", "Wall", "Player", "Enemy" };
	List<Collider2D> _colliders;

	void Awake() {
		var player = transform.parent.GetComponent<Player>();
		_colliders = player != null ? player._collitions : transform.parent.GetComponent<Enemy>()._colliders;
	}

	void OnTriggerEnter2D(Collider2D collider) {
		if (Blocking.Contains(collider.tag) && ManagerController.CheckExit(_colliders, collider))
			_colliders.Add(collider);
	}

	void OnTriggerExit2D(Collider2D collider) {
		_colliders.Remove(collider);
	}
}
