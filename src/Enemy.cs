using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

/// <summary>
/// Enemy tank: steps two blocks at a time, turns when blocked or now and then at random, and fires
/// with at most one shell in flight. It starts nothing new while EnemyManager.Look freezes it.
/// </summary>
public class Enemy : MonoBehaviour {
	public List<Collider2D> _colliders = new List<Collider2D>();
	public Direct Direct = Direct.Down;
	public bool IsBonus;
	public float StepTime = 0.36f;
	public float BulletSpeed = 3;
	bool _busy;
	Bullet _bullet;

	// Indexed by Direct; the angles are those of Player._directScale, which lists right before left.
	static readonly Vector2[] Steps = { Vector2.up, Vector2.down, Vector2.left, Vector2.right };
	static readonly float[] Angles = { 0, 180, 90, -90 };

	void Start() {
		Turn(Direct);
	}

	void FixedUpdate() {
		if (EnemyManager.Instance.Look)
			return;
		if (Random.Range(0, 60) == 0 && (_bullet == null || !_bullet.gameObject.activeSelf || _bullet.Owner != this))
			Fire();
		if (!_busy)
			StartCoroutine(Think());
	}

	IEnumerator Think() {
		_busy = true;
		// The front trigger sees the way ahead only after the next physics step.
		yield return new WaitForFixedUpdate();
		if (!_colliders.CheckCount() || Random.Range(0, 16) == 0) {
			Turn((Direct)Random.Range(0, 4));
			_busy = false;
		} else {
			Vector2 to = (Vector2)transform.position + Steps[(int)Direct] * ManagerController.Instance.BlockSize * 2;
			var step = Direct == Direct.Up || Direct == Direct.Down ? transform.DOMoveY(to.y, StepTime) : transform.DOMoveX(to.x, StepTime);
			step.SetEase(Ease.Linear).OnComplete(() => _busy = false);
		}
	}

	void Turn(Direct direct) {
		Direct = direct;
		transform.eulerAngles = new Vector3(0, 0, Angles[(int)direct]);
	}

	void Fire() {
		_bullet = ManagerController.Instance.BulletPrefab.Spawn(transform.position).GetComponent<Bullet>();
		_bullet.GetComponent<Rigidbody2D>().velocity = Steps[(int)Direct] * BulletSpeed;
		_bullet.CanDestroyStone = false;
		_bullet.Direct = Direct;
		_bullet.transform.eulerAngles = transform.eulerAngles;
		_bullet.SetTag("EnemyBullet");
		_bullet.Owner = this;
	}

	public void Kill() {
		SoundController.Intance.PlayerSoundEffect((int)Generate.Boom);
		ManagerController.Instance.BuzzEffect.Spawn(transform.position);
		ManagerController.Instance.ScorePrefab.Spawn().GetComponent<ScoreView>().SetInfor(transform.position, 100);
		EnemyManager.Instance.Enemys.Remove(this);
		EnemyManager.Instance.Killed++;
		if (IsBonus)
			ManagerController.Instance.CreateGift();
		Destroy(gameObject);
		EnemyManager.Instance.CheckLevelComplete();
	}
}
