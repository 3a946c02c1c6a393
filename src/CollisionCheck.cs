using System.Collections.Generic;
using UnityEngine;

public static class CollisionCheck {
	/// <summary>
	/// True while the list holds no live, active collider: the way ahead is clear.
	/// </summary>
	public static bool CheckCount(this List<Collider2D> colliders) {
		foreach (var collider in colliders) {
			if (collider != null && collider.enabled && collider.gameObject.activeInHierarchy)
				return false;
		}
		return true;
	}
}
