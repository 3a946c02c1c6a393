/*
 * Drives the player's tank on a grid. Each FixedUpdate reads the arrow keys and Space, and the
 * dpad and joystick handlers feed the same Move and Fire calls. A press in a new direction only
 * turns the tank, and the same direction again tweens one step of two BlockSize units. _canMove
 * stays false during that step until MoveComplete unlocks it and fires any shot queued in _attack,
 * while NumBullet counts shots that Fire and MoveComplete spend and DestroyBullet gives back. Gift
 * triggers raise life, level or timed effects, and KillPlayer costs a life, downgrades or respawns
 * the tank, or offers a rewarded video when lives run out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class Player : MonoBehaviour {
	public GameObject PopupUnityVideoAds;
	public bool CanAttack = true;

	public bool IsProtecting = true;
	public bool HasGun;
	public int Life = 3;
	public int Level = 1;
	 

	public Animator _ani = null;
	private Rigidbody2D _rigid = null;
	private Vector2 _velocity = new Vector2(0, 0);
	private float _speed = 0.1f;
	private bool _canMove = true;

	/// <summary>
	/// KillPlayer and RespawnPlayer remove this tank's collider from every enemy in the list before
	/// clearing it.
	/// </summary>
	public List<Collider2D> _collitions = new List<Collider2D>();
	public Direct Direct;

	/// <summary>
	/// Euler rotations for each facing: index 0 up, 1 down (180), 2 right (-90), 3 left (90); the
	/// Move coroutines pick entries by index, not by the Direct value.
	/// </summary>
	List<Vector3> _directScale = new List<Vector3>() {
		new Vector3(0, 0, 0),
		new Vector3(0, 0, 180),
		new Vector3(0, 0, -90),
		new Vector3(0, 0, 90)
	};

	public int _numGiftCollect = 0;

	/// <summary>
	/// Adds up while Space is held; Fire and the two-second repeat in Hold reset it.
	/// </summary>
	float holdTime = 0;
	/// <summary>
	/// Pending shot request: set by Fire or the hold timer, cleared by Attack; if set during a
	/// step, MoveComplete fires it when the step ends, provided a bullet remains.
	/// </summary>
	bool _attack = false;

	public int NumBullet = 1;
	public int MaxNumBullet = 1;
	/// <summary>
	/// Set by DpadDown and cleared by DpadUp; while true, FixedUpdate calls Move with _tempDirect
	/// on every physics tick.
	/// </summary>
	bool _isDown = false;
	Direct _tempDirect;

	/// <summary>
	/// True once no arrow key is held, so MoveComplete stops the engine sound when the current step
	/// ends.
	/// </summary>
	bool _isMoveEnd = false;

	Color color = Color.white;

	// Use this for initialization
	void Start () {
		_rigid = GetComponent<Rigidbody2D>();
		// A fresh tank starts with 5 seconds of protection.
		EnableProtect(5);
	}

	/// <summary>
	/// Cancelling the older DisableProtect timer first means a new shield always lasts its full
	/// time; e.g. a 15-second pickup taken 1 second into the 5-second spawn shield lasts all 15
	/// seconds.
	/// </summary>
	void EnableProtect(int time)
	{
		IsProtecting = true;
		CancelInvoke("DisableProtect");
		Invoke("DisableProtect", time);
		transform.FindChild("Protect").gameObject.SetActive(true);
	}

	void DisableProtect()
	{
		transform.FindChild("Protect").gameObject.SetActive(false);
		IsProtecting = false;
	}

	void FixedUpdate()
	{
		
		// Keys are tested in the order up, down, left, right, so only one direction counts per
		// tick; the dpad call at the end of this method runs afterwards, so a held dpad undoes
		// EndMove's pause in the same tick.
		if (Input.GetKey(KeyCode.UpArrow)){
			Move(Direct.Up);
		}else if (Input.GetKey(KeyCode.DownArrow)){
			Move(Direct.Down); 
		}else if (Input.GetKey(KeyCode.LeftArrow)){
			Move(Direct.Left);
		}else if (Input.GetKey(KeyCode.RightArrow)){
			Move(Direct.Right);
		}else{
			EndMove();
		}
			

		// GetKeyDown fires once per press, while GetKey below lets Hold count how long Space stays
		// down.
		if (Input.GetKeyDown(KeyCode.Space))
		{
			Fire();
		}

		if (Input.GetKey(KeyCode.Space))
		{
			Hold();
		}
		
		if (_isDown)
		{
			Move(_tempDirect);
		}
	}

	/// <summary>
	/// Each gift shows 500 points at the tank, is counted, applies its effect by IdGift, and is
	/// then deactivated; ids outside 0 to 6 only score.
	/// </summary>
	void OnTriggerEnter2D(Collider2D collider)
	{
		if (collider.tag == "Gift")
		{
			ManagerController.Instance.ScorePrefab.Spawn().GetComponent<ScoreView>().SetInfor(transform.position, 500);
			_numGiftCollect++;
			switch(collider.GetComponent<Gift>().IdGift)
			{
				case 0:
					Life++;
					ManagerController.Instance.LifeView.text = Life.ToString();
					SoundController.Intance.PlayerSoundEffect((int)Generate.Add);
					break;
				case 1:	
					SoundController.Intance.PlayerSoundEffect((int)Generate.Upgrade);
					// Level tops out at 4; from level 3 on, two bullets may be in flight.
					if (Level < 4)
					{
						Level += 1;
						if (Level >= 3)
						{
							MaxNumBullet = 2;
							NumBullet = 2;
						}
						ChangeAnimation();
					}
					break;
				case 2:
					SoundController.Intance.PlayerSoundEffect((int)Generate.Upgrade);
					EnableRock();
					break;
				// Jumps straight to level 4 with two bullets and sets HasGun, so the next
				// non-fatal hit only drops one level instead of resetting to level 1.
				case 3:
					SoundController.Intance.PlayerSoundEffect((int)Generate.Upgrade);
					Level = 4;
					MaxNumBullet = 2;
					NumBullet = 2;
					this.ChangeAnimation();
					HasGun = true;
					break;
				case 4:	
					SoundController.Intance.PlayerSoundEffect((int)Generate.Upgrade);
					EnableProtect(15);
					break;
				// Freezes enemies for 12 seconds by pausing their tweens and setting Look;
				// cancelling the earlier ReActiveEnemy lets a second pickup restart the full 12
				// seconds.
				case 5:
					SoundController.Intance.PlayerSoundEffect((int)Generate.Add);
					CancelInvoke("ReActiveEnemy");
					foreach(var enemy in EnemyManager.Instance.Enemys)
					{
						enemy.transform.DOPause();
					}
					EnemyManager.Instance.Look = true;
					Invoke("ReActiveEnemy", 12);
					break;
				// Destroys every listed enemy with a boom and an effect at its position, empties
				// the list, then asks EnemyManager whether the level is done.
				case 6:
					foreach(var enemy in EnemyManager.Instance.Enemys)
					{
						SoundController.Intance.PlayerSoundEffect((int)Generate.Boom);
						ManagerController.Instance.BuzzEffect.Spawn(enemy.transform.position);
						Destroy(enemy.gameObject);
					}
					EnemyManager.Instance.Enemys.Clear();
					EnemyManager.Instance.CheckLevelComplete();
					break;
			}
			collider.gameObject.SetActive(false);
		}
	
	}

	void ReActiveEnemy()
	{
		foreach(var enemy in EnemyManager.Instance.Enemys)
		{
			enemy.transform.DOPlay();
		}
		EnemyManager.Instance.Look = false;
	}

	/// <summary>
	/// Runs each FixedUpdate while Space is held, so holdTime grows by one fixed step per tick.
	/// </summary>
	public void Hold()
	{
		holdTime += Time.deltaTime;
		
		// Holding fire for 2 seconds fires as the button does; during a step the shot waits for
		// MoveComplete.
		if (holdTime >= 2)
		{
			holdTime = 0;
			if (_canMove)
			{
				Fire();
			}else {
				_attack = true;
			}
				
		}
	}
	
	/// <summary>
	/// Nothing happens while attacking is disabled or GameState is below zero; with a bullet left
	/// it marks _attack and shoots at once, or mid-step leaves the shot for MoveComplete.
	/// </summary>
	public void Fire()
	{
		if (!CanAttack || ManagerController.Instance.GameState < 0)
			return;		
		holdTime = 0;
		if (NumBullet > 0)
		{
			_attack = true;
			if (_canMove)
			{
				NumBullet--;
				Attack();
			}				
		}
	}

	/// <summary>
	/// Gives back one shot, capped at MaxNumBullet; e.g. at level 3 with none left, two calls bring
	/// NumBullet back to 2 and a third changes nothing.
	/// </summary>
	public void DestroyBullet()
	{
		if (NumBullet < MaxNumBullet)
		{
			NumBullet++;
		}
	}

	public void DpadUp()
	{
		DPadControl.Instance.Reset();
		_isDown = false;
	}

	/// <summary>
	/// d is cast straight to Direct, so the caller's integers must follow the enum's order.
	/// </summary>
	public void DpadDown(int d)
	{
		DPadControl.Instance.Set(d);
		_tempDirect = (Direct)d;
		_isDown = true;
	}

	/// <summary>
	/// Starts the engine sound when it is silent and the "OnSound" preference is 0, and resumes the
	/// animator; a step starts only when _canMove is true, so calls during a step do nothing else.
	/// </summary>
	public void Move(Direct direct)
	{
		_isMoveEnd = false;
		if (!this.GetComponent<AudioSource>().isPlaying && PlayerPrefs.GetInt("OnSound") == 0)		
			this.GetComponent<AudioSource>().Play();
		
		_ani.speed = 1;
		if (_canMove){
			switch(direct)
			{
				case Direct.Up:
					StartCoroutine(MoveUp());
					break;
				case Direct.Down:
					StartCoroutine(MoveDown());
					break;
				case Direct.Left:
					StartCoroutine(MoveLeft());
					break;
				case Direct.Right:
					StartCoroutine(MoveRight());
					break;
			}
		}
	}

	/// <summary>
	/// Pauses the animator; the sound stops here only when _collitions.CheckCount() is false,
	/// otherwise MoveComplete stops it when a step ends with no key held.
	/// </summary>
	void EndMove()
	{
		_isMoveEnd = true;
		_ani.speed = 0;
		if (!_collitions.CheckCount())
			GetComponent<AudioSource>().Stop();
	}

	/// <summary>
	/// StartCoroutine is only called while the tank is active, since Unity cannot start a coroutine
	/// on an inactive object.
	/// </summary>
	public void Move(ETCJoystick move)
	{	
		if (transform.gameObject.activeInHierarchy)
			StartCoroutine(JoytickMove(move));
	}

	IEnumerator JoytickMove(ETCJoystick move)
	{
        yield return new WaitForFixedUpdate();
        // The larger axis wins, and ties go vertical with a non-positive Y meaning down; e.g. x
        // 0.3 and y -0.6 move down, and x 0 with y 0 also moves down.
        if (Mathf.Abs(move.axisX.axisValue) > Mathf.Abs(move.axisY.axisValue))
        {
            if (move.axisX.axisValue > 0)
            {
                Move(Direct.Right);
            }
            else
            {
                Move(Direct.Left);
            }
        }
        else
        {
            if (move.axisY.axisValue > 0)
            {
                Move(Direct.Up);
            }
            else
            {
                Move(Direct.Down);
            }
        }
	}

	/// <summary>
	/// A press in a new direction only turns the tank; the same direction again waits one physics
	/// step, then if CheckCount() is true locks movement and tweens up two BlockSize units over
	/// 0.18 s, ending in MoveComplete. The other three directions mirror this.
	/// </summary>
	IEnumerator MoveUp()
	{
	   if (Direct == Direct.Up){   
	       yield return new WaitForFixedUpdate();
	       if (_collitions.CheckCount())
	       {
				_canMove = false;
				transform.DOMoveY(transform.position.y +  ManagerController.Instance.BlockSize * 2, 0.18f).SetEase(Ease.Linear).OnComplete(MoveComplete);
	       }else {
	           	_canMove = true;
	       }
	      
	   }else{
			Direct = Direct.Up;
		    _velocity.x = 0;
		    _velocity.y = 1; 
		    transform.eulerAngles = _directScale[0];
	   }  
	}

	IEnumerator MoveDown()
	{
	    if (Direct == Direct.Down)
	    {
	       yield return new WaitForFixedUpdate();
	       if (_collitions.CheckCount())
	       {
				_canMove = false;
				transform.DOMoveY(transform.position.y -  ManagerController.Instance.BlockSize * 2, 0.18f).SetEase(Ease.Linear).OnComplete(MoveComplete);

	       }else{
	           _canMove = true;
	       }
	    }else
	    {
			Direct = Direct.Down;
		    _velocity.x = 0;
		    _velocity.y = -1;
		    transform.eulerAngles = _directScale[1];
	    }   
	}

	IEnumerator MoveLeft()
	{
	   if (Direct == Direct.Left)
	   {
	       yield return new WaitForFixedUpdate();
	       if (_collitions.CheckCount())
	       {
				_canMove = false;
				transform.DOMoveX(transform.position.x -  ManagerController.Instance.BlockSize * 2, 0.18f).SetEase(Ease.Linear).OnComplete(MoveComplete);

	       }else{
				_canMove = true;
	       }
	   }else
	   {
			Direct = Direct.Left;
		    _velocity.x = -1;
		    _velocity.y = 0;
		    transform.eulerAngles = _directScale[3];
	   }   
	}

	IEnumerator MoveRight()
	{
	    if (Direct == Direct.Right)
	    {
	       yield return new WaitForFixedUpdate();
	       if (_collitions.CheckCount())
	       {
				_canMove = false;
				transform.DOMoveX(transform.position.x +  ManagerController.Instance.BlockSize * 2, 0.18f).SetEase(Ease.Linear).OnComplete(MoveComplete);

	       }else
			   _canMove = true;
	    }else
	    {
			Direct = Direct.Right;
		    _velocity.x = 1;
		    _velocity.y = 0;
		    transform.eulerAngles = _directScale[2];
	    }   
	}

	/// <summary>
	/// Unlocks movement before any queued shot, so Attack runs with the tank free to step again.
	/// </summary>
	void MoveComplete()
	{
		if (_isMoveEnd)
			GetComponent<AudioSource>().Stop();
		_canMove = true;

		if (NumBullet > 0 && _attack){
			NumBullet--;
			Attack();
		}
	}

	/// <summary>
	/// Play the tank animation for the current level
	/// </summary>
	public void ChangeAnimation()
	{
		// The state name follows the level, e.g. level 3 plays "Tank1-3", so the animator needs a
		// state for each level from 1 to 4.
		_ani.Play("Tank1-" + Level);
	}

	/// <summary>
	/// Speed is 4 at level 1 and 8 at levels 2 to 4, and only level 4 breaks stone; any other level
	/// keeps 1.5 and leaves CanDestroyStone unchanged. Callers spend NumBullet beforehand.
	/// </summary>
	public void Attack()
	{
		_attack = false;
		SoundController.Intance.PlayerSoundEffect((int)Generate.Shoot);
		float speed = 1.5f;	
		var bullet = ManagerController.Instance.BulletPrefab.Spawn().GetComponent<Bullet>();
		if (Level == 1)
         {
            speed = 4;
			bullet.CanDestroyStone = false;
         }else if (Level == 2)
         {
            speed = 8f;
			bullet.CanDestroyStone = false;
         }else if (Level == 3){
            speed = 8f;
			bullet.CanDestroyStone = false;
         }else if (Level == 4){
            speed = 8f;
			bullet.CanDestroyStone = true;
         }
		
		bullet.transform.position = transform.position;
		if (Direct == Direct.Up)
		{
			bullet.GetComponent<Rigidbody2D>().velocity = Vector2.up * speed;
		}else if (Direct == Direct.Down){
			bullet.GetComponent<Rigidbody2D>().velocity = Vector2.down * speed;
		}else if (Direct == Direct.Left){
			bullet.GetComponent<Rigidbody2D>().velocity = Vector2.left * speed;
		}else if (Direct == Direct.Right){
			bullet.GetComponent<Rigidbody2D>().velocity = Vector2.right * speed;
		}
				
		bullet.Direct = Direct;
		bullet.transform.eulerAngles = transform.eulerAngles;
		bullet.SetTag("PlayerBullet");
	}

	/// <summary>
	/// Kill player
	/// </summary>
	public IEnumerator KillPlayer()
	{
		// Waits one physics step and does nothing while protected; each hit costs a life, and
		// below 3 lives shots drop back to one. At zero lives a ready ad opens the video popup,
		// otherwise the game ends.
		yield return new WaitForFixedUpdate();
		if (!IsProtecting)
		{
			Life--;
			if (Life < 3)
			{
				MaxNumBullet = 1;
				NumBullet = 1;
			}
			ManagerController.Instance.LifeView.text = Life.ToString();
			if (Life <= 0){
				if (UnityAds.Instance.IsReady()){
					ShowUnityVideoAdsPopup();	
				}else {
					SetGameOver();	
				}
							
			}else {
				// With HasGun the tank just loses the gun and one level and stays in place; e.g.
				// level 4 becomes level 3.
				if (HasGun)
				{
					HasGun = false;
					if (Level > 1)
					{
						Level--;
					}
				}else {
					Level = 1;
					foreach(Collider2D collider in _collitions){
						if (collider.tag == "Enemy")
						{
							collider.GetComponent<Enemy>()._colliders.Remove(this.GetComponent<Collider2D>());
						}
					}
					CanAttack = false;
					ManagerController.Instance.BuzzEffect2.Spawn(this.transform.position);
					SoundController.Intance.PlayerSoundEffect((int)Generate.Destroy);
					this.gameObject.SetActive(false);
					_collitions.Clear();
					ManagerController.Instance.InitTankPrefab.Spawn(ManagerController.Instance.PlayerPos);
					transform.eulerAngles = _directScale[0];
					Invoke("RevivalPlayer", 1);
				}
				ChangeAnimation();
			}
		}
		
	}

	/// <summary>
	/// Same outcome as KillPlayer's non-fatal hit, without losing a life or replaying the
	/// animation; OnWatchVideoComplete uses it after an ad.
	/// </summary>
	public void RespawnPlayer()
	{
		if (HasGun)
		{
			HasGun = false;
			if (Level > 1)
			{
				Level--;
			}
		}else {
			Level = 1;
			foreach(Collider2D collider in _collitions){
				if (collider.tag == "Enemy")
				{
					collider.GetComponent<Enemy>()._colliders.Remove(this.GetComponent<Collider2D>());
				}
			}
			CanAttack = false;
			ManagerController.Instance.BuzzEffect2.Spawn(transform.position);
			SoundController.Intance.PlayerSoundEffect((int)Generate.Destroy);
			this.gameObject.SetActive(false);
			_collitions.Clear();
			ManagerController.Instance.InitTankPrefab.Spawn(ManagerController.Instance.PlayerPos);
			transform.eulerAngles = _directScale[0];
			Invoke("RevivalPlayer", 1);
		}
	}

	/// <summary>
	/// Hides the tank and hands control to ManagerController.GameOver.
	/// </summary>
	private void SetGameOver()
	{
		gameObject.SetActive(false);
		SoundController.Intance.PlayerSoundEffect((int)Generate.Destroy);
		ManagerController.Instance.GameOver();
	}

	//revival player
	/** player spawn again**/
	public void RevivalPlayer()
	{
		// Restores attacking, moves the tank to PlayerPos, shows it and gives 5 seconds of
		// protection.
		CanAttack = true;
		transform.position = ManagerController.Instance.PlayerPos;
		this.gameObject.SetActive(true);
		EnableProtect(5);
	}

	/// <summary>
	/// Cancelling both timers and resetting the blink state lets a new pickup restart the full 15
	/// seconds of rocks before blinking begins.
	/// </summary>
	public void EnableRock()
	{
		ManagerController.Instance.RepairStone();
		isHideRock = false;
		_count = 0;
		CancelInvoke("UnableRock");
		CancelInvoke("BlinkRock");
		foreach (var rock in ManagerController.Instance.RocksProtect)
		{
			rock.gameObject.SetActive(true);
		}
		Invoke("UnableRock", 15);
	}

	/// <summary>
	/// Starts toggling the protective rocks every half second.
	/// </summary>
	public void UnableRock()
	{
		color.a = 0;
		InvokeRepeating("BlinkRock", .5f, .5f);
	}

	bool isHideRock = false;
	int _count = 0;
	/// <summary>
	/// Starts by showing, since isHideRock begins false, and counts each hide; e.g. after 20 calls
	/// (10 seconds) _count reaches 10 on a hide step, so the rocks stay off. Each show repairs the
	/// stones and resets every rock.
	/// </summary>
	public void BlinkRock()
	{
		if (isHideRock)
		{
			foreach (var rock in ManagerController.Instance.RocksProtect)
			{
				rock.gameObject.SetActive(false);
			}
			_count ++;
		}else{
			ManagerController.Instance.RepairStone();
			foreach (var rock in ManagerController.Instance.RocksProtect)
			{
				rock.gameObject.SetActive(true);
				rock.Reset();
			}
		}
		if (_count >= 10){
			CancelInvoke("BlinkRock");
		}
		isHideRock = !isHideRock;
	}

	/// <summary>
	/// Sets the time scale to 0 to pause the game, so the tweens use SetUpdate(true) to run on
	/// unscaled time while the popup's first child scales in and the group fades in over 0.3 s.
	/// </summary>
	public void ShowUnityVideoAdsPopup()
	{
		if (UnityAds.Instance != null && UnityAds.Instance.IsReady()) {
			Time.timeScale = 0;
			PopupUnityVideoAds.SetActive(true);
			var popupContent = PopupUnityVideoAds.transform.GetChild(0);
			popupContent.transform.localScale = Vector3.zero;
			popupContent.DOScale(Vector3.one, 0.3f).SetUpdate(true);
			var group = PopupUnityVideoAds.GetComponent<CanvasGroup>();
			group.alpha = 0;
			group.DOFade(1, 0.3f).SetUpdate(true);
		}
	}

	/// <summary>
	/// Time scale returns to 1 only after the fade-out ends, so the game stays paused while the
	/// popup closes.
	/// </summary>
	public void HideUnityVideoAdsPopup()
	{
		var popupContent = PopupUnityVideoAds.transform.GetChild(0);
		popupContent.DOScale(Vector3.zero, 0.3f).SetUpdate(true);
		var group = PopupUnityVideoAds.GetComponent<CanvasGroup>();
		group.DOFade(0, 0.3f).SetUpdate(true).OnComplete(() => {
			PopupUnityVideoAds.SetActive(false);
			Time.timeScale = 1;
		});
	}

		/// <summary>
		/// Declining the video closes the popup and ends the game.
		/// </summary>
		public void ButtonCanelClick()
		{
			HideUnityVideoAdsPopup();
			SetGameOver();
		}

		/// <summary>
		/// The handler is added only when no handler is set, so repeated clicks do not stack it.
		/// </summary>
		public void ButtonShowVideoClick()
		{
			if (UnityAds.Instance.OnWatchComplete == null)
				UnityAds.Instance.OnWatchComplete += OnWatchVideoComplete;
			UnityAds.Instance.ShowVideo();
		}

		/// <summary>
		/// A watched video gives back one life and respawns the tank before closing the popup.
		/// </summary>
		public void OnWatchVideoComplete()
		{
			Life++;
			ManagerController.Instance.LifeView.text = Life.ToString();
			RespawnPlayer();
			HideUnityVideoAdsPopup();
		}
}
