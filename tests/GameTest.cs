using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the program through the host, with an empty persistent folder unless it keeps
/// one, and reads the engine's log.
/// </summary>
public abstract class GameTest : IDisposable {
	static Process server;
	readonly StringWriter log = new StringWriter();
	protected string Folder = Directory.CreateTempSubdirectory().FullName;

	protected GameTest() {
		Console.SetOut(log);
		UnityEngine.Random.InitState(7);
	}

	/// <summary>
	/// Starts the program, with the settings server running or not.
	/// </summary>
	protected void Start(bool withServer = false) {
		Serve(withServer);
		Engine.Reset();
		Application.persistentDataPath = Folder;
		Program.Boot();
	}

	protected string Run(params string[] commands) {
		foreach (var command in commands) Program.Command(command);
		return log.ToString();
	}

	protected static ManagerController Game => ManagerController.Instance;
	protected static Player Tank => Game.Player1;
	protected static EnemyManager Enemies => EnemyManager.Instance;
	protected static int Count(string tag) => UnityEngine.Object.FindObjectsOfType<Transform>().Count(t => t.tag == tag);
	protected static string[] Playing() => SoundController.Intance.AudioSources.Where(a => a.isPlaying).Select(a => a.clip.name).ToArray();

	/// <summary>
	/// Freezes the enemies once their steps are done and parks the first one right ahead of the
	/// tank.
	/// </summary>
	protected Enemy EnemyAhead() {
		Enemies.Look = true;
		Run("wait 0.4");
		var enemy = Enemies.Enemys[0];
		enemy.transform.position = Tank.transform.position + new Vector3(0, .24f, 0);
		return enemy;
	}

	/// <summary>
	/// Fires a shell as a tank does.
	/// </summary>
	protected static Bullet Shell(string tag, Vector3 at, Vector2 velocity) {
		var shell = Game.BulletPrefab.Spawn(at).GetComponent<Bullet>();
		shell.GetComponent<Rigidbody2D>().velocity = velocity;
		shell.SetTag(tag);
		return shell;
	}

	protected void HitByEnemyShell() {
		Shell("EnemyBullet", Tank.transform.position + new Vector3(0, .36f, 0), Vector2.down * 3);
		Run("wait 0.2");
	}

	/// <summary>
	/// Puts the gift of this type on the tank.
	/// </summary>
	protected void Collect(int type) {
		Game.CreateGift();
		Game.GiftPrefab.GetComponent<Gift>().SetType(type);
		Game.GiftPrefab.transform.position = Tank.transform.position;
		Run("wait 0.04");
	}

	static void Serve(bool on) {
		if (on == (server != null)) return;
		if (!on) {
			server.Kill();
			server.WaitForExit();
			server = null;
			return;
		}
		var dir = new DirectoryInfo(AppContext.BaseDirectory);
		while (!Directory.Exists(Path.Combine(dir.FullName, "stubs/server"))) dir = dir.Parent;
		server = Process.Start(new ProcessStartInfo("python3", "-m http.server 8765 --bind localhost --directory " + Path.Combine(dir.FullName, "stubs/server")) { RedirectStandardError = true });
		AppDomain.CurrentDomain.ProcessExit += (s, e) => server?.Kill();
		for (int i = 0; i < 100; i++) {
			try {
				new TcpClient("localhost", 8765).Dispose();
				return;
			} catch (SocketException) {
				Thread.Sleep(100);
			}
		}
	}

	public void Dispose() {
		Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
		Assert.Equal(0, Engine.Errors);
	}
}
