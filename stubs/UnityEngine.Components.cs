// Stand-in for the Unity engine's components and assets (UnityEngine, UnityEngine.UI,
// UnityEngine.EventSystems): trigger physics, plain data components, textures, audio timing and WWW.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;

namespace UnityEngine {
	public class Collider2D : Behaviour { }
	public class BoxCollider2D : Collider2D {
		public Vector2 size = new Vector2(1, 1), offset;
	}
	public class Rigidbody2D : Component {
		public Vector2 velocity;
	}

	/// <summary>Each step moves bodies by their velocity, then sends trigger enters and exits.</summary>
	public static class Physics2D {
		static HashSet<(BoxCollider2D, BoxCollider2D)> pairs = new HashSet<(BoxCollider2D, BoxCollider2D)>();

		static bool Touching(BoxCollider2D c) => !c.dead && c.enabled && c.gameObject.activeInHierarchy;

		internal static void Step() {
			var boxes = new List<(BoxCollider2D c, float x0, float x1, float y0, float y1)>();
			foreach (var g in GameObject.all) {
				if (!g.activeInHierarchy) continue;
				var body = g.GetComponent<Rigidbody2D>();
				if (body != null) {
					var p = g.transform.position;
					g.transform.position = new Vector3(p.x + body.velocity.x * Time.deltaTime, p.y + body.velocity.y * Time.deltaTime, p.z);
				}
			}
			foreach (var g in GameObject.all)
				foreach (var comp in g.comps)
					if (comp is BoxCollider2D c && Touching(c)) {
						var t = c.transform;
						Vector3 s = t.lossyScale, centre = t.position + Transform.Rotate(Vector3.Scale(c.offset, s), t.Z);
						double a = t.Z * Math.PI / 180, cos = Math.Abs(Math.Cos(a)), sin = Math.Abs(Math.Sin(a));
						float w = Math.Abs(c.size.x * s.x), h = Math.Abs(c.size.y * s.y);
						float hw = (float)(cos * w + sin * h) / 2, hh = (float)(sin * w + cos * h) / 2;
						boxes.Add((c, centre.x - hw, centre.x + hw, centre.y - hh, centre.y + hh));
					}
			boxes.Sort((a, b) => a.x0.CompareTo(b.x0));
			var now = new HashSet<(BoxCollider2D, BoxCollider2D)>();
			for (int i = 0; i < boxes.Count; i++)
				for (int j = i + 1; j < boxes.Count && boxes[j].x0 < boxes[i].x1 - .001f; j++) {
					var (a, b) = (boxes[i], boxes[j]);
					if (Math.Min(a.x1, b.x1) - Math.Max(a.x0, b.x0) > .001f && Math.Min(a.y1, b.y1) - Math.Max(a.y0, b.y0) > .001f)
						now.Add(a.c.id < b.c.id ? (a.c, b.c) : (b.c, a.c));
				}
			foreach (var (a, b) in pairs)
				if (!now.Contains((a, b))) {
					Tell(a, "OnTriggerExit2D", b);
					Tell(b, "OnTriggerExit2D", a);
				}
			foreach (var pair in now.ToArray())
				if (!pairs.Contains(pair)) {
					var (a, b) = pair;
					if (!Touching(a) || !Touching(b)) now.Remove(pair);
					else {
						Tell(a, "OnTriggerEnter2D", b);
						Tell(b, "OnTriggerEnter2D", a);
					}
				}
			pairs = now;
		}

		static void Tell(Collider2D target, string message, Collider2D other) {
			if (!target.gameObject.activeInHierarchy) return;
			foreach (var c in target.gameObject.comps.ToArray())
				if (c is MonoBehaviour m && m.awoken) Engine.Send(m, message, other);
		}
	}

	public class Renderer : Component {
		public int sortingOrder;
	}
	public class SpriteRenderer : Renderer {
		public Sprite sprite;
	}
	public class MeshRenderer : Renderer { }
	public class TextMesh : Component {
		public string text;
	}
	public class Animator : Behaviour {
		public float speed = 1;
		public string state;
		public void Play(string stateName) => state = stateName;
	}
	public class CanvasGroup : Component {
		public float alpha = 1;
	}
	public class Camera : Behaviour {
		public float orthographicSize;
		public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.tag == "MainCamera");
	}

	public class AudioClip : Object {
		public float length;
	}
	/// <summary>Plays on unscaled time: isPlaying until the clip's length has passed, unless it loops.</summary>
	public class AudioSource : Behaviour {
		public AudioClip clip;
		public bool loop;
		double until = -1;
		public bool isPlaying => Engine.realTime < until;
		public void Play() => until = loop ? double.MaxValue : Engine.realTime + (clip == null ? 0 : clip.length);
		public void Stop() => until = -1;
	}

	public class TextAsset : Object {
		public string text;
	}
	/// <summary>Keeps the PNG bytes; width and height come from the PNG header.</summary>
	public class Texture2D : Object {
		byte[] png;
		public int width, height;
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public bool LoadImage(byte[] data) {
			if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
			png = data;
			width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
			height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
			return true;
		}
		public byte[] EncodeToPNG() => png;
	}
	public class Sprite : Object {
		public Texture2D texture;
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, name = texture.name };
	}

	/// <summary>A real HTTP GET, finished when the constructor returns.</summary>
	public class WWW {
		static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		byte[] bytes;
		public string error, text = "";
		public WWW(string url) {
			try {
				var response = http.Send(new HttpRequestMessage(HttpMethod.Get, url));
				var stream = new MemoryStream();
				response.Content.ReadAsStream().CopyTo(stream);
				bytes = stream.ToArray();
				text = Encoding.UTF8.GetString(bytes);
				if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
			} catch (Exception e) {
				error = e.Message;
			}
		}
		public Texture2D texture {
			get {
				var t = new Texture2D(0, 0);
				t.LoadImage(bytes);
				return t;
			}
		}
	}

	public class GUIStyle { }
	public class ContextMenu : Attribute {
		public ContextMenu(string itemName) { }
	}
	/// <summary>Compiles only: there is no Java runtime here.</summary>
	public class AndroidJavaObject {
		public T Call<T>(string method, params object[] args) => default;
		public T GetStatic<T>(string field) => default;
	}
	public class AndroidJavaClass : AndroidJavaObject {
		public AndroidJavaClass(string className) { }
	}
}

namespace UnityEngine.UI {
	public class Graphic : MonoBehaviour {
		public Color color = Color.white;
	}
	public class Image : Graphic {
		public Sprite sprite;
		protected virtual void Awake() { }
		protected virtual void OnEnable() { }
		protected virtual void OnDisable() { }
		protected virtual void Start() { }
	}
	public class Text : Graphic {
		public string text;
	}
	public class Button : MonoBehaviour { }
}

namespace UnityEngine.EventSystems {
	public class PointerEventData { }
	public interface IPointerClickHandler {
		void OnPointerClick(PointerEventData eventData);
	}
}
