using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Brings in the stage's enemies, a few at a time, at free spots along the top. Works only while
/// enabled: ManagerController enables it once the doors have opened.
/// </summary>
public class EnemyManager : MonoBehaviour {
	public static EnemyManager Instance;
	public GameObject EnemyPrefab;
	public List<Enemy> Enemys = new List<Enemy>();
	/// <summary>
	/// True while the freeze gift holds the enemies.
	/// </summary>
	public bool Look;
	public int Total = 20;
	public int MaxOnMap = 4;
	public float SpawnTime = 3;
	/// <summary>
	/// Left columns of the tanks' cells at the three spots, on row 1.
	/// </summary>
	public int[] SpawnColumns = { 1, 27, 53 };
	public int Spawned, Killed;
	float _wait;

	void Awake() {
		Instance = this;
	}

	void FixedUpdate() {
		_wait -= Time.deltaTime;
		if (_wait > 0 || Spawned >= Total || Enemys.Count >= MaxOnMap)
			return;
		var manager = ManagerController.Instance;
		float size = manager.BlockSize;
		for (int i = 0; i < SpawnColumns.Length; i++) {
			int column = SpawnColumns[(Spawned + i) % SpawnColumns.Length];
			Vector2 pos = new Vector2(column * size, -size) - manager.Margin + new Vector2(size / 2, -size / 2);
			if (!IsFree(pos))
				continue;
			var enemy = Instantiate(EnemyPrefab).GetComponent<Enemy>();
			enemy.transform.position = pos;
			Spawned++;
			// The 4th, 11th and 18th tanks carry a gift.
			enemy.IsBonus = Spawned == 4 || Spawned == 11 || Spawned == 18;
			Enemys.Add(enemy);
			_wait = SpawnTime;
			return;
		}
	}

	bool IsFree(Vector2 pos) {
		if (Overlaps(ManagerController.Instance.Player1.transform.position, pos))
			return false;
		foreach (var enemy in Enemys) {
			if (Overlaps(enemy.transform.position, pos))
				return false;
		}
		return true;
	}

	static bool Overlaps(Vector2 a, Vector2 b) {
		float size = ManagerController.Instance.BlockSize * 2;
		return Mathf.Abs(a.x - b.x) < size && Mathf.Abs(a.y - b.y) < size;
	}

	/// <summary>
	/// The stage is complete once every enemy has come and none is left.
	/// </summary>
	public void CheckLevelComplete() {
		if (Spawned >= Total && Enemys.Count == 0)
			ManagerController.Instance.LevelComplete();
	}
}
