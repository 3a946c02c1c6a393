// The host: it does the engine's part for the tank game. It builds the game scene as the scene file
// would hold it, keeps the ads kit's persistent object, runs the frame loop and turns typed commands
// into input. The game's rules stay in src/.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Program {
	/// <summary>
	/// Maps the key words of the hold command; an unknown word throws KeyNotFoundException, which
	/// Main prints.
	/// </summary>
	static readonly Dictionary<string, KeyCode> Keys = new Dictionary<string, KeyCode> {
		["up"] = KeyCode.UpArrow, ["down"] = KeyCode.DownArrow, ["left"] = KeyCode.LeftArrow,
		["right"] = KeyCode.RightArrow, ["space"] = KeyCode.Space, ["escape"] = KeyCode.Escape
	};
	/// <summary>
	/// Order matters: BuildScene makes DPadControl.Pressed from this array and DPadControl indexes
	/// Pressed by Direct, and the dpad command passes a word's index here to DpadDown, so an
	/// unknown word gives -1.
	/// </summary>
	static readonly string[] Directions = { "up", "down", "left", "right" };
	// SoundController.Clips: the Generate ids, 4 for a gift, 10 for a button and 11 for the pause.
	static readonly string[] ClipNames = { "Shoot", "Boom", "Destroy", "Add", "Gift", "Upgrade", "Clip6", "Clip7", "Clip8", "Clip9", "Click", "Pause" };
	/// <summary>
	/// Each entry is a command word, its button object and a click action; reset and menu appear on
	/// two boards, and Click takes the first entry whose object is active in the hierarchy.
	/// </summary>
	static readonly List<(string command, GameObject obj, Action click)> buttons = new List<(string, GameObject, Action)>();
	static GameObject block, bullet, score, explosion, bigExplosion, tankSpawn, enemy;
	static ETCJoystick stick;

	public static void Main() {
		Boot();
		string line;
		// Engine.quit is checked before each read, so a command that quits ends the loop; the end
		// of input ends it too.
		while (!Engine.quit && (line = Console.ReadLine()) != null) {
			try {
				Command(line);
			} catch (Exception e) {
				// A bad command, such as a missing argument or a number that does not parse, only
				// prints its error, and the next line is read.
				Console.WriteLine("Cannot do '" + line + "': " + e.Message);
			}
		}
	}

	/// <summary>
	/// Once per run: the prefabs, the persistent ManagerAds object, then the game scene and its
	/// first frame.
	/// </summary>
	public static void Boot() {
		// With this parent inactive, every template under it is inactive in the hierarchy, so
		// their scripts do not run; DontDestroyOnLoad keeps them across level loads.
		var assets = new GameObject("Prefabs");
		assets.SetActive(false);
		Object.DontDestroyOnLoad(assets);
		var a = assets.transform;
		block = Make("Block", a, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(Block));
		bullet = Make("Bullet", a, typeof(SpriteRenderer), typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(Bullet));
		bullet.GetComponent<BoxCollider2D>().size = new Vector2(.2f, .08f);
		score = Make("Score", a, typeof(TextMesh), typeof(MeshRenderer), typeof(ScoreView));
		explosion = Make("Explosion", a, typeof(SpriteRenderer));
		bigExplosion = Make("BigExplosion", a, typeof(SpriteRenderer));
		tankSpawn = Make("TankSpawn", a, typeof(SpriteRenderer));
		enemy = Tank("Enemy", a, typeof(Enemy));
		var more = Make("MoreGame", a, typeof(MoreGame));
		// Two items, indexes 0 and 1, each with a Text child; the click more command indexes this
		// array, so any other index throws.
		more.GetComponent<MoreGame>().Moregames = Enumerable.Range(0, 2).Select(i => {
			var item = Make("MoreGame" + i, more.transform);
			Make("GameName" + i, item.transform, typeof(Text));
			return item.AddComponent<MoreGameItem>();
		}).ToArray();
		Resources.Prefabs["MoreGame"] = more;

		Engine.LevelLoader = name => {
			if (name == "GameScene") BuildScene();
			else Debug.Log("Scene " + name + " is not part of this program");
		};
		// Built inactive so the fields below are set before activation wakes ManagerAds; the
		// analytics child stays inactive on its own.
		var ads = new GameObject("ManagerAds");
		ads.SetActive(false);
		var analytics = Make("GoogleAnalytics", ads.transform);
		analytics.SetActive(false);
		analytics.AddComponent<GoogleAnalyticsV4>();
		var manager = ads.AddComponent<ManagerAds>();
		manager.AppInfor = new AppInfor();
		manager.AdsInfor = new AdsInfor();
		manager.InforStyle = new GUIStyle();
		ads.SetActive(true);
		BuildScene();
		Engine.Frame();
	}

	/// <summary>
	/// What the GameScene file holds: built inactive with every field set, then activated, as a
	/// scene load does.
	/// </summary>
	public static void BuildScene() {
		buttons.Clear();
		var scene = new GameObject("GameScene");
		// Inactive while building, so no script in the scene wakes before its fields are set; the
		// SetActive(true) at the end wakes them all at once.
		scene.SetActive(false);
		var s = scene.transform;
		Make("Main Camera", s, typeof(Camera)).tag = "MainCamera";
		// Each tuple is x, y, width, height: the four walls close a square around the origin with
		// inner faces at ±3.36 (3.48 minus half of 0.24), and Bullet and TankFront stop at the
		// Wall tag.
		foreach (var (x, y, w, h) in new[] { (0f, 3.48f, 7f, .24f), (0f, -3.48f, 7f, .24f), (-3.48f, 0f, .24f, 7f), (3.48f, 0f, .24f, 7f) }) {
			var wall = Make("Wall", s, typeof(BoxCollider2D));
			wall.tag = "Wall";
			wall.transform.position = new Vector3(x, y, 0);
			wall.GetComponent<BoxCollider2D>().size = new Vector2(w, h);
		}
		var mc = Make("ManagerController", s).AddComponent<ManagerController>();
		var canvas = Make("Canvas", s).transform;

		mc.Control = Make("Control", canvas);
		var pad = Make("DPad", mc.Control.transform, typeof(Image)).AddComponent<DPadControl>();
		pad.Idle = pad.GetComponent<Image>().sprite = Sp("DPad");
		pad.Pressed = Directions.Select(d => Sp("DPad-" + d)).ToList();
		mc.ImgJoystick = Make("Joystick", mc.Control.transform, typeof(Image));
		mc.ImgJoystick.GetComponent<Image>().sprite = Sp("Joystick");
		stick = mc.ImgJoystick.AddComponent<ETCJoystick>();
		// The lambdas read mc.Player1 only when clicked, so they work although Player1 is set
		// further down.
		mc.Fire = Button("Fire", canvas, "fire", b => mc.Player1.Fire());
		// The last argument names the sprite; without it the sprite takes the object's name.
		mc.ButtonPause = Button("ButtonPause", canvas, "pause", mc.ButtonPauseClick, "Pause");
		mc.PauseText = Label("PauseText", canvas, "PAUSE").gameObject;
		mc.PauseText.SetActive(false);
		// The pause board's buttons are registered at once, but with the board hidden Click finds
		// them only after it is shown.
		mc.BoardPause = Make("BoardPause", canvas);
		mc.ButtonSound = Button("ButtonSound", mc.BoardPause.transform, "sound", mc.ButtonSoundClick, "SoundOn");
		Button("ButtonJoystick", mc.BoardPause.transform, "joystick", mc.ButtonJoytickClick, "JoystickOn");
		Button("ButtonMenu", mc.BoardPause.transform, "menu", mc.ButtonMenuClick);
		Button("ButtonReplay", mc.BoardPause.transform, "reset", b => mc.Reset());
		Button("ButtonQuit", mc.BoardPause.transform, "quit", b => mc.Quit());
		mc.BoardPause.SetActive(false);
		mc.JoystickOn = Sp("JoystickOn");
		mc.JoystickOff = Sp("JoystickOff");
		mc.PauseImg = Sp("Pause");
		mc.PlayImg = Sp("Play");
		mc.SoundOn = Sp("SoundOn");
		mc.SoundOff = Sp("SoundOff");
		mc.LifeView = Label("LifeView", canvas, "");
		mc.StateView = Label("StateView", canvas, "");
		Label("StartText", canvas, "");
		Make("Door1", canvas, typeof(Image)).GetComponent<Image>().sprite = Sp("Door");
		Make("Door2", canvas, typeof(Image)).GetComponent<Image>().sprite = Sp("Door");
		mc.GameOverAni = Make("GameOverAni", canvas, typeof(Image));
		mc.GameOverAni.SetActive(false);

		var board = Make("GameBoard", canvas);
		mc.GameBoard = board.AddComponent<GameBoard>();
		var row = mc.GameBoard.Row = Make("Row", board.transform).AddComponent<TankScoreInfor>();
		row.Tank = Label("Tanks", row.transform, "");
		row.Score = Label("Points", row.transform, "");
		Button("ButtonReset", board.transform, "reset", b => mc.Reset());
		Button("ButtonMenu", board.transform, "menu", mc.ButtonMenuClick);
		// Hidden until GameBoard.Show activates it; until then its reset and menu entries are
		// skipped, and the pause board's ones can match.
		board.SetActive(false);

		var popup = Make("PopupUnityVideoAds", canvas, typeof(CanvasGroup));
		var content = Make("Content", popup.transform).transform;
		Button("ButtonVideo", content, "video", b => mc.Player1.ButtonShowVideoClick());
		Button("ButtonCancel", content, "cancel", b => mc.Player1.ButtonCanelClick());
		popup.SetActive(false);

		// The tag is Player; the Animator and AudioSource go to the Player script and to the
		// looped engine sound below.
		var tank = Tank("Player", s, typeof(Player), typeof(Animator), typeof(AudioSource));
		Make("Protect", tank.transform, typeof(SpriteRenderer));
		mc.Player1 = tank.GetComponent<Player>();
		mc.Player1._ani = tank.GetComponent<Animator>();
		mc.Player1.PopupUnityVideoAds = popup;
		var engineSound = tank.GetComponent<AudioSource>();
		engineSound.clip = Clip("Engine", 1);
		engineSound.loop = true;

		Make("EnemyManager", s).AddComponent<EnemyManager>().EnemyPrefab = enemy;
		var sound = Make("SoundController", s, typeof(AudioSource)).AddComponent<SoundController>();
		sound.AudioStartGame = sound.GetComponent<AudioSource>();
		sound.AudioStartGame.clip = Clip("StartGame", 4);
		// One half-second clip per name, so a list index is the Generate id that SoundController
		// plays.
		sound.Clips = ClipNames.Select(n => Clip(n, .5f)).ToList();
		sound.AudioSources = new List<AudioSource>();
		Make("Pool", s).AddComponent<Pool>();

		mc.GiftPrefab = Make("Gift", s, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(Gift));
		mc.GiftPrefab.tag = "Gift";
		mc.GiftPrefab.GetComponent<BoxCollider2D>().size = new Vector2(.2f, .2f);
		mc.GiftPrefab.SetActive(false);
		mc.GameMap = Make("GameMap", s).transform;
		mc.BlockPrefab = block;
		mc.BulletPrefab = bullet;
		mc.ScorePrefab = score;
		mc.BuzzEffect = explosion;
		mc.BuzzEffect2 = bigExplosion;
		mc.InitTankPrefab = tankSpawn;
		// Fifty-six sprites, Block1 to Block56 at indexes 0 to 55, so ImgsBlock[i] is named
		// Block(i+1); gifts are Gift0 to Gift6 at their own index, as Gift.SetType reads them.
		mc.ImgsBlock = Enumerable.Range(1, 56).Select(i => Sp("Block" + i)).ToList();
		mc.ImgsGift = Enumerable.Range(0, 7).Select(i => Sp("Gift" + i)).ToList();
		mc.RocksProtect = new List<Block>();
		mc.Stones = new List<Block>();
		scene.SetActive(true);
	}

	/// <summary>
	/// A tank as the prefabs hold it: a 0.44 collider at half scale, and the front trigger two
	/// blocks deep.
	/// </summary>
	static GameObject Tank(string tag, Transform parent, params Type[] scripts) {
		// The tag comes from the first argument, Player or Enemy, which Bullet and TankFront test
		// for.
		var tank = Make(tag, parent, typeof(SpriteRenderer), typeof(Rigidbody2D), typeof(BoxCollider2D));
		tank.tag = tag;
		tank.transform.localScale = new Vector3(.5f, .5f, 1);
		tank.GetComponent<BoxCollider2D>().size = new Vector2(.44f, .44f);
		// The scripts go on before the Front child is made, so TankFront's Awake finds Player or
		// Enemy on the parent.
		foreach (var script in scripts) tank.AddComponent(script);
		var front = Make("Front", tank.transform, typeof(BoxCollider2D), typeof(TankFront));
		// Local y is the facing direction, since Enemy rotates the whole tank; at half scale the
		// trigger centre sits 0.24 ahead in world units.
		front.transform.localPosition = new Vector3(0, .48f, 0);
		front.GetComponent<BoxCollider2D>().size = new Vector2(.4f, .44f);
		return tank;
	}

	static GameObject Make(string name, Transform parent, params Type[] components) {
		var obj = new GameObject(name);
		obj.transform.SetParent(parent);
		foreach (var type in components) obj.AddComponent(type);
		return obj;
	}

	static Text Label(string name, Transform parent, string text) {
		var label = Make(name, parent).AddComponent<Text>();
		label.text = text;
		return label;
	}

	/// <summary>
	/// The click action looks up the Button component only when run and passes it on; the entry is
	/// added whether or not the parent is active.
	/// </summary>
	static GameObject Button(string name, Transform parent, string command, Action<Button> click, string sprite = null) {
		var obj = Make(name, parent, typeof(Image), typeof(Button));
		obj.GetComponent<Image>().sprite = Sp(sprite ?? name);
		buttons.Add((command, obj, () => click(obj.GetComponent<Button>())));
		return obj;
	}

	static Sprite Sp(string name) => new Sprite { name = name };
	static AudioClip Clip(string name, float length) => new AudioClip { name = name, length = length };

	/// <summary>
	/// Runs one typed command; see the README for the list.
	/// </summary>
	public static void Command(string line) {
		// Empty entries are dropped, so extra spaces do no harm and a blank line does nothing.
		var a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (a.Length == 0) return;
		// Invariant culture, so a decimal point is always a dot; a missing or bad argument throws,
		// and Main prints it.
		float Number(int i) => float.Parse(a[i], CultureInfo.InvariantCulture);
		var mc = ManagerController.Instance;
		var data = new Dictionary<string, object> { ["from"] = "host" };
		switch (a[0]) {
			case "hold":
				// Parsed before any key goes down, so a bad number or an unknown key leaves no key
				// held; Clear then releases every held key.
				float seconds = Number(2);
				Input.Held.Add(Keys[a[1]]);
				Engine.Run(seconds);
				Input.Held.Clear();
				break;
			case "wait":
				Engine.Run(Number(1));
				break;
			case "click":
				Click(a[1], a.Length > 2 ? int.Parse(a[2]) : 0);
				Engine.Run(.04f);
				break;
			case "dpad":
				mc.Player1.DpadDown(Array.IndexOf(Directions, a[1]));
				Engine.Run(Number(2));
				mc.Player1.DpadUp();
				break;
			case "stick":
				// The axes are written before Move reads the stick, and StartMove and EndMove
				// bracket one frame of movement.
				stick.axisX.axisValue = Number(1);
				stick.axisY.axisValue = Number(2);
				mc.StartMove();
				mc.Player1.Move(stick);
				Engine.Frame();
				mc.EndMove();
				break;
			case "app":
				Engine.Broadcast("OnApplicationPause", a[1] == "pause");
				break;
			case "push":
				// Every word after push is rejoined with single spaces as the body, delivered as
				// received, not tapped.
				OneSignal.Deliver(string.Join(" ", a.Skip(1)), data, false);
				break;
			case "open":
				// Opened as by a tap: the body is a single word, and an optional third word is the
				// button id.
				OneSignal.Deliver(a[1], data, true, a.Length > 2 ? a[2] : null);
				break;
			case "load":
				Application.LoadLevel(a[1]);
				Engine.Run(.04f);
				break;
			case "screen":
				Screen();
				break;
			default:
				Console.WriteLine("Unknown command: " + line);
				break;
		}
	}

	static void Click(string name, int item) {
		if (name == "hidemore") {
			ManagerAds.Instance.HideMoreGame();
			return;
		}
		if (name == "more") {
			var more = MoreGame.Instance.Moregames[item];
			if (more.enabled && more.gameObject.activeInHierarchy) more.OnPointerClick(new PointerEventData());
			else Console.WriteLine("More game " + item + " is not on the screen");
			return;
		}
		// With no match FirstOrDefault gives the default tuple, whose obj is null; a button on a
		// hidden board counts as no match.
		var button = buttons.FirstOrDefault(b => b.command == name && b.obj.activeInHierarchy);
		if (button.obj == null) Console.WriteLine("Button " + name + " is not on the screen");
		else button.click();
	}

	/// <summary>
	/// What the screen shows, as text.
	/// </summary>
	static void Screen() {
		foreach (var text in Object.FindObjectsOfType<Text>().Where(t => t.enabled)) Console.WriteLine(text.name + ": " + text.text);
		Console.WriteLine("Images: " + string.Join(", ", Object.FindObjectsOfType<Image>().Where(i => i.enabled).Select(i => i.name + " [" + i.sprite?.name + "]")));
		var mc = ManagerController.Instance;
		if (mc != null) {
			var p = mc.Player1;
			Console.WriteLine("Player " + (Vector2)p.transform.position + (p.gameObject.activeSelf ? "" : " (destroyed)") + " facing " + p.Direct + ", life " + p.Life + ", level " + p.Level);
			Console.WriteLine("Game state " + mc.GameState + ", paused " + mc.isPause + ", time scale " + Time.timeScale);
		}
		// Counts objects per tag, leaving out Untagged; the four walls alone give Wall 4.
		Console.WriteLine("Objects: " + string.Join(", ", Object.FindObjectsOfType<Transform>().GroupBy(t => t.tag).Where(g => g.Key != "Untagged").Select(g => g.Key + " " + g.Count())));
		Console.WriteLine("Sounds: " + string.Join(", ", Object.FindObjectsOfType<AudioSource>().Where(s => s.isPlaying).Select(s => s.clip.name)));
	}
}
