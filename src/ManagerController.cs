/*
 * Builds and runs one level of a grid-based tank game and owns its flow of play. On start it may
 * restore the player from saved preferences, reads the stage number, and fills a row-major tile
 * grid from a JSON map. After the door tween finishes it starts play and shows the controls.
 * GameState is -10 before play, 0 while playing, 1 after the level is won and 2 after game over.
 * GameOver and LevelComplete act only in state 0, so only the first of them takes effect. The
 * pause, sound and joystick buttons flip flags stored in PlayerPrefs.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using System;
using UnityEngine.UI;
using DG.Tweening;
public class ManagerController : MonoBehaviour {

	public static int NumRow = 56;
	public static int NumCol = 56;
	public GameObject Control, Fire, ImgJoystick;
	/// <summary>
	/// Collider size for single-cell bricks, which is one BlockSize square.
	/// </summary>
	Vector2 BoxSize1 = new Vector2(0.12f, 0.12f);
	Vector2 BoxMargin1 = Vector2.zero;
	/// <summary>
	/// Water and stone tiles fill 2x2 cells from their top-left cell, so their collider is twice as
	/// wide and is shifted by half a cell (0.06 right and 0.06 down) onto the centre of that 2x2
	/// area.
	/// </summary>
	Vector2 BoxSize2 = new Vector2(0.24f, 0.24f);
	Vector2 BoxMargin2 = new Vector2(0.05999999f, -0.05999999f);
	public Sprite JoystickOn, JoystickOff, PauseImg, PlayImg, SoundOn, SoundOff;
	public GameObject PauseText, ButtonPause, ButtonSound;
	public static ManagerController Instance;
	/// <summary>
	/// Sized from the static defaults when the instance is created; CreateMap later overwrites
	/// NumRow and NumCol from the map data.
	/// </summary>
	public Block[,] Blocks = new Block[NumRow, NumCol];
	public List<Block> Stones;
	public GameObject BlockPrefab, GiftPrefab, ScorePrefab, WaterPrefab, InitTankPrefab, BulletPrefab;
	public GameObject BuzzEffect, BuzzEffect2, Background, GameOverAni, BoardPause;
	public Transform GameMap;

	public float BlockSize;

	public List<Sprite> ImgsBlock, ImgsGift;
	
	public Player Player1;
	
	
	public Vector2 PlayerPos;
	
	public int[] Scores = new int[] { 12, 10, 10, 15 };
	public GameBoard GameBoard;
	public int GameState;

	public bool isPause = false;

	public Text LifeView, StateView;

	Vector2 _pos;
	public Vector2 Margin;
	int _id;
	BoxCollider2D box;
	/// <summary>
	/// One grid cell given by row and column, with an id.
	/// </summary>
	public class PosInfor {
		public int Row, Coll, Id;
		public PosInfor(int row, int coll, int id) {
			Row = row;
			Coll = coll;
			Id = id;
		}
	}
	
	/// <summary>
	/// The four brick tile ids; GetBlock picks one of them at random.
	/// </summary>
	public List<int> arr = new List<int> { 23, 24, 9, 10 };

	public List<PosInfor> RockPos = new List<PosInfor>();
	public List<Block> RocksProtect;
	/// <summary>
	/// Hands every occupied grid cell to Recycle; RocksProtect blocks are not stored in the grid
	/// and are not visited.
	/// </summary>
	public void RecyleAll() {
		for (int i = 0; i < NumRow; i++) {
			for (int j = 0; j < NumCol; j++) {
				if (Blocks[i, j] != null)
					Blocks[i, j].gameObject.Recycle();
			}
		}
	}
	/// <summary>
	/// Resets timeScale in case the previous scene left it at 0 while paused. Margin is half the
	/// grid's size minus half a cell: with 56 cells of 0.12 it is (3.3, -3.3), so cell (0,0) lands
	/// at (-3.3, 3.3) and the grid is centred on the origin.
	/// </summary>
	public void Awake() {
		GameState = -10;
		Time.timeScale = 1;
		Instance = this;
		BlockSize = 0.12f;
		Margin = new Vector2(NumCol * BlockSize, -NumRow * BlockSize) / 2 - new Vector2(BlockSize, -BlockSize) / 2;
		Control.SetActive(false);
		Fire.SetActive(false);
	}

	/// <summary>
	/// Opens the two doors over one second, and only when they finish does play begin (GameState 0,
	/// enemies enabled). The controls then pop in from scale zero.
	/// </summary>
	void StartGame() {
		GameObject.Find("Door1").transform.DOMoveY(-6, 1).SetEase(Ease.Linear);
		GameObject.Find("Door2").transform.DOMoveY(6, 1).SetEase(Ease.Linear).OnComplete(() => {
			GameState = 0;
			EnemyManager.Instance.enabled = true;
			Destroy(GameObject.Find("StartText"));
			ManagerAds.HideBannerAds();
			Control.SetActive(true);
			Fire.SetActive(true);
			Control.transform.localScale = Vector3.zero;
			Fire.transform.localScale = Vector3.zero;
			Control.transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack);
			Fire.transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack);
		});
	}
	void Start () {
		ManagerAds.ShowBannerAds();
		// The Save flag is cleared as soon as it is read, so a saved player is restored only once.
		// A restored Level of 3 or more also gets two bullets.
		if(PlayerPrefs.GetInt("Save") == 1) {
			PlayerPrefs.SetInt("Save", 0);
			Player1.Life = PlayerPrefs.GetInt("CurrentLift");
			Player1.Level = PlayerPrefs.GetInt("CurrentLevel");
			Player1.HasGun = PlayerPrefs.GetInt("HasGun") == 1;
			Player1.ChangeAnimation();
			if(Player1.Level >= 3) {
				Player1.MaxNumBullet = 2;
				Player1.NumBullet = 2;
			}
			
		}
		int lv = PlayerPrefs.GetInt("State");
		// A missing State key reads as 0 and is treated as stage 1.
		if(lv == 0) {lv = 1;}
		GameObject.Find("StartText").GetComponent<Text>().text = "STATE " + lv;
		StateView.text = lv.ToString();
		LifeView.text = Player1.Life.ToString();
		CreateMap(lv);
		EnemyManager.Instance.enabled = false;
		// Enemies stay disabled until StartGame runs, 1.5 seconds later.
		Invoke("StartGame", 1.5f);
	}

	void Update() {
		if (Input.GetKeyDown(KeyCode.Escape)) {
			ManagerAds.ShowBannerAds();
			RecyleAll();
			Application.LoadLevel("State");
		}
	}
	void CreateMap(int map) {
		// Computed from NumRow before the map data replaces it. With 56 rows this gives 53 × 0.12
		// / 2 = 3.18.
		Camera.main.orthographicSize = (NumRow - 3) * BlockSize / 2;
		string pars = Resources.Load<TextAsset>("Maps/Map" + map).text;
		JSONNode node = JSON.Parse(pars);
		NumRow = node["height"].AsInt;
		NumCol = node["width"].AsInt;
		JSONArray array = node["layers"].AsArray;
		// Layers are matched by name, and any other layer is ignored.
		foreach (JSONNode item in array) {
			if (item["name"].Value == "Terrain")
				CreateBrick(item["data"].AsArray);
			else if (item["name"].Value == "Tree")
				CreateTree(item["data"].AsArray);
			else if (item["name"].Value == "RockProtect")
				CreateStone(item["data"].AsArray);
		}
		SetPlayerPos();
	}

	public void SetPlayerPos() {
		// Adding half a cell puts the player on the shared corner of cells 51/52 and 21/22, the
		// centre of a 2x2 area. The result is x = 2.52 - 3.3 + 0.06 = -0.72 and y = -6.12 + 3.3 -
		// 0.06 = -2.88.
		PlayerPos = new Vector2(21 * BlockSize, -51 * BlockSize) - Margin + new Vector2(BlockSize / 2, -BlockSize / 2);
		Player1.transform.position = PlayerPos;
	}
	public Vector2 GetGiftPos() {
		// The integer Random.Range excludes its upper bound, so the row and column each fall in
		// 4..49, and the position is a 2x2 centre like the player's.
		return new Vector2(UnityEngine.Random.Range(4, 50) * BlockSize, -UnityEngine.Random.Range(4, 50) * BlockSize) - Margin + new Vector2(BlockSize / 2, -BlockSize / 2);
	}

	void CreateBorder(JSONArray border) {
	}

	/// <summary>
	/// Spawns a brick at the given cell with a random brick id and a one-cell collider, and stores
	/// it in the grid, replacing the reference to whatever was there.
	/// </summary>
	public void GetBlock(int row, int coll) {
		_pos.x = coll * BlockSize;
		_pos.y = -row * BlockSize;

		Block block = ((GameObject) ObjectPoolExtensions.Spawn(BlockPrefab)).GetComponent<Block>();
		Transform transform = block.transform;
		transform.position = _pos - Margin;
		block.Init(arr[UnityEngine.Random.Range(0, 4)], row, coll, "Brick");
		block.transform.SetParent(GameMap);
		box = null;
		box = block.GetComponent<BoxCollider2D>();
		box.enabled = true;
		box.size = BoxSize1;
		box.offset = BoxMargin1;
		Blocks[row, coll] = block;
	}
	public void RepairStone() {
		for (int i = 0; i < RocksProtect.Count; i++)
		{
			RocksProtect[i].gameObject.SetActive(true);
		}
	}
	/// <summary>
	/// Tile ids are read row-major at i*NumCol+j. Bricks fill each matching cell. Water and stone
	/// are placed only on even row and column, so one block stands for its 2x2 area, and the other
	/// three cells of that area stay empty.
	/// </summary>
	void CreateBrick(JSONArray brick) {
		for (int i = 0; i < NumRow; i++) {
			for (int j = 0; j < NumCol; j++) {
				_id = brick[i * NumCol + j].AsInt;
				if (_id == 24 || _id == 23 || _id == 9 || _id == 10) {
					_pos.x = j * BlockSize;
					_pos.y = -i * BlockSize;
					Blocks[i, j] = ((GameObject) ObjectPoolExtensions.Spawn(BlockPrefab)).GetComponent<Block>();
					Blocks[i, j].transform.position = (_pos - Margin);
					Blocks[i, j].Init(_id, i, j, "Brick");
					Blocks[i, j].transform.SetParent(GameMap);
					Blocks[i, j].GetComponent<SpriteRenderer>().sortingOrder = 0;
					box = null;
					box = Blocks[i, j].gameObject.GetComponent<BoxCollider2D>();
					box.enabled = true;
					box.size = BoxSize1;
					box.offset = BoxMargin1;
				} else if (_id == 13 || _id == 14 || _id == 27 || _id == 28 || _id == 55 || _id == 56 || _id == 41 || _id == 42) {
					if (i % 2 == 0 && j % 2 == 0) {

						_pos.x = j * BlockSize;
						_pos.y = -i * BlockSize;
						Blocks[i, j] = ((GameObject) ObjectPoolExtensions.Spawn(BlockPrefab)).GetComponent<Block>();
						Blocks[i, j].transform.position = (_pos - Margin);
						Blocks[i, j].Init(_id, i, j, "Water");
						Blocks[i, j].transform.SetParent(GameMap);
						Blocks[i, j].GetComponent<SpriteRenderer>().sortingOrder = 0;
						box = null;
						box = Blocks[i, j].gameObject.GetComponent<BoxCollider2D>();
						box.enabled = true;
						box.size = BoxSize2;
						box.offset = BoxMargin2;
					}
				} else if (_id == 11 || _id == 12 || _id == 25 || _id == 26) {
					if (i % 2 == 0 && j % 2 == 0) {

						_pos.x = j * BlockSize;
						_pos.y = -i * BlockSize;
						Blocks[i, j] = ((GameObject) ObjectPoolExtensions.Spawn(BlockPrefab)).GetComponent<Block>();
						Blocks[i, j].transform.position = (_pos - Margin);
						Blocks[i, j].Init(_id, i, j, "Stone");
						Blocks[i, j].transform.SetParent(GameMap);
						Blocks[i, j].GetComponent<SpriteRenderer>().sortingOrder = 0;
						box = null;
						box = Blocks[i, j].gameObject.GetComponent<BoxCollider2D>();
						box.enabled = true;
						box.size = BoxSize2;
						box.offset = BoxMargin2;
					}
				}
			}
		}
	}

	void CreateTree(JSONArray tree) {
		for (int i = 0; i < NumRow; i++) {
			for (int j = 0; j < NumCol; j++) {
				_id = tree[i * NumCol + j].AsInt;
				// Trees are drawn with sortingOrder 2, above the order-0 tiles, and have their
				// collider turned off, so nothing collides with them.
				if (_id > 0 && i % 2 == 0 && j % 2 == 0) {

					_pos.x = j * BlockSize;
					_pos.y = -i * BlockSize;
					Blocks[i, j] = ((GameObject) ObjectPoolExtensions.Spawn(BlockPrefab)).GetComponent<Block>();
					Blocks[i, j].transform.position = (_pos - Margin);
					Blocks[i, j].Init(_id, i, j, "Tree");
					Blocks[i, j].transform.SetParent(GameMap);
					Blocks[i, j].GetComponent<SpriteRenderer>().sortingOrder = 2;
					Blocks[i, j].GetComponent<BoxCollider2D>().enabled = false;
				}
			}
		}
	}
	/// <summary>
	/// Protective stones are spawned inactive and kept only in RocksProtect, not in the grid.
	/// RepairStone switches them on, and their collider keeps whatever settings the prefab has.
	/// </summary>
	void CreateStone(JSONArray stone) {
		RocksProtect.Clear();
		for (int i = 0; i < NumRow; i++) {
			for (int j = 0; j < NumCol; j++) {
				_id = stone[i * NumCol + j].AsInt;
				if (_id > 0 && i % 2 == 0 && j % 2 == 0) {
					_pos.x = j * BlockSize;
					_pos.y = -i * BlockSize;
					var block = ((GameObject) ObjectPoolExtensions.Spawn(BlockPrefab)).GetComponent<Block>();
					block.transform.position = _pos - Margin;
					block.Init(_id, i, j, "Stone");
					block.transform.SetParent(GameMap);
					block.gameObject.SetActive(false);
					block.GetComponent<SpriteRenderer>().sortingOrder = 2;
					RocksProtect.Add(block);
				}
			}
		}
	}
	/// <summary>
	/// Walks the list from the end so that removing null entries does not shift items still to be
	/// checked. It returns false as soon as t is found, leaving any nulls before it in place, and
	/// true when t is absent.
	/// </summary>
	public static bool CheckExit(List<Collider2D> list, Collider2D t) {
		for (int i = list.Count - 1; i >= 0; i--) {
			var item = list[i];
			if (item == null) list.RemoveAt(i);
			if(item == t) {
				return false;
			}
		}
		return true;
	}
	public void Reset() {
		Application.LoadLevel("GameScene");
	}

	/// <summary>
	/// Passes a null button so that no full-screen ad is shown. It toggles pause whatever
	/// pauseStatus is.
	/// </summary>
	void OnApplicationPause(bool pauseStatus) {
		ButtonPauseClick(null);
	}
	public void Quit() {
		Application.Quit();
	}

	public void CreateGift() {
		SoundController.Intance.PlayerSoundEffect(4);
		GiftPrefab.SetActive(true);
		GiftPrefab.transform.position = GetGiftPos();
		// Integer division maps 0..629 to types 0..6. Types 0 to 5 each cover 100 values, while
		// type 6 covers only 600..629, so it comes up 30 times in 630.
		GiftPrefab.GetComponent<Gift>().SetType(UnityEngine.Random.Range(0, 630) / 100);
	}
	
	public void GameOver() {
		if (GameState == 0) {
			HideControl();
			Player1.enabled = false;
			Player1.CanAttack = false;
			GameState = 2;
			GameOverAni.SetActive(true);
			// Unlike LevelComplete, this saves nothing, so the next Start begins with the player's
			// default values.
			StartCoroutine(GameBoard.Show());
		}
	}
	void HideControl() {
		Control.transform.DOScale(Vector2.zero, 0.2f).OnComplete(() => {
			Control.SetActive(false);
		});
		Fire.transform.DOScale(Vector2.zero, 0.2f).OnComplete(() => {
			Fire.SetActive(false);
		});
	}
	public void LevelComplete() {
		if (GameState == 0) {
			HideControl();
			// Saves life, level and gun for the next Start to restore.
			PlayerPrefs.SetInt("Save", 1);
			PlayerPrefs.SetInt("CurrentLift", Player1.Life);
			PlayerPrefs.SetInt("CurrentLevel", Player1.Level);
			PlayerPrefs.SetInt("HasGun", Player1.HasGun ? 1 : 0);
			GameState = 1;
			StartCoroutine(GameBoard.Show());
		}
	}

	public void ButtonPauseClick(Button button) {
		if (GameState == 0) {
			isPause = !isPause;
			SoundController.Intance.PlayerSoundEffect(10);
			if (isPause) {
				if (button != null)
					ManagerAds.ShowFullAds();
				ButtonPause.GetComponent<Image>().sprite = PlayImg;
				PauseText.SetActive(true);
				SoundController.Intance.PlayerSoundEffect(11);
				// A timeScale of 0 freezes time-scaled motion until resume sets it back to 1.
				Time.timeScale = 0;
				BoardPause.SetActive(true);
				// OnSound 0 means sound is on, so the button shows the sprite matching the current
				// setting.
				if (PlayerPrefs.GetInt("OnSound") == 0) {
					ButtonSound.GetComponent<Image>().sprite = SoundOn;
				} else {
					ButtonSound.GetComponent<Image>().sprite = SoundOff;
				}
			} else {
				ManagerAds.HideBannerAds();
				ButtonPause.GetComponent<Image>().sprite = PauseImg;
				PauseText.SetActive(false);
				Time.timeScale = 1;
				BoardPause.SetActive(false);
			}
		}
	}
	public void ButtonSoundClick(Button button) {
		// The click effect is requested only when switching sound back on.
		if (PlayerPrefs.GetInt("OnSound") == 0) {
			ButtonSound.GetComponent<Image>().sprite = SoundOff;
			PlayerPrefs.SetInt("OnSound", 1);
		} else {
			ButtonSound.GetComponent<Image>().sprite = SoundOn;
			SoundController.Intance.PlayerSoundEffect(10);
			PlayerPrefs.SetInt("OnSound", 0);
		}
	}
	public void ButtonJoytickClick(Button button) {
		SoundController.Intance.PlayerSoundEffect(10);
		// IsJoytick 0 means the joystick image is shown.
		if (PlayerPrefs.GetInt("IsJoytick") == 0) {
			PlayerPrefs.SetInt("IsJoytick", 1);
			button.GetComponent<Image>().sprite = JoystickOff;
			ImgJoystick.SetActive(false);
		} else {
			PlayerPrefs.SetInt("IsJoytick", 0);
			button.GetComponent<Image>().sprite = JoystickOn;
			ImgJoystick.SetActive(true);
		}
	}
	public void ButtonMenuClick(Button button) {
		RecyleAll();
		SoundController.Intance.PlayerSoundEffect(10);
		// Restores the time scale, since the menu can be reached while paused.
		Time.timeScale = 1;
		ManagerAds.ShowBannerAds();
		Application.LoadLevel("State");
	}
	public void StartMove() {
		ImgJoystick.SetActive(false);
	}
	public void EndMove() {
		ImgJoystick.SetActive(true);
	}
}
