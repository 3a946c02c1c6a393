// Stand-ins for the game's plug-ins: GoogleAnalyticsV4 (analytics service, prints each hit),
// ETCJoystick (on-screen joystick), SimpleJSON (over System.Text.Json) and ObjectPoolExtensions
// (the pooling script: Spawn reuses recycled instances).
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour {
	public static GoogleAnalyticsV4 instance;
	public string androidTrackingCode, IOSTrackingCode, otherTrackingCode, productName, bundleIdentifier;
	void Awake() {
		instance = this;
	}
	public void LogScreen(string title) => Debug.Log("Analytics " + otherTrackingCode + " screen: " + title);
	public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value) =>
		Debug.Log("Analytics " + otherTrackingCode + " event: " + eventCategory + ", " + eventAction);
}

public class ETCJoystick : MonoBehaviour {
	public ETCAxis axisX = new ETCAxis(), axisY = new ETCAxis();
}
public class ETCAxis {
	public float axisValue;
}

public static class ObjectPoolExtensions {
	static readonly Dictionary<GameObject, Stack<GameObject>> pools = new Dictionary<GameObject, Stack<GameObject>>();
	static readonly Dictionary<GameObject, GameObject> prefabs = new Dictionary<GameObject, GameObject>();
	static Transform root;

	public static GameObject Spawn(this GameObject prefab) => Spawn(prefab, prefab.transform.position);
	public static GameObject Spawn(this GameObject prefab, Vector3 position) {
		GameObject obj = null;
		if (pools.TryGetValue(prefab, out var pool))
			while (obj == null && pool.Count > 0) obj = pool.Pop();
		if (obj == null) {
			obj = Object.Instantiate(prefab);
			prefabs[obj] = prefab;
		}
		obj.transform.SetParent(null);
		obj.transform.position = position;
		obj.SetActive(true);
		return obj;
	}

	/// <summary>Deactivates the instance and parks it under a pool root kept across loads.</summary>
	public static void Recycle(this GameObject obj) {
		if (root == null) {
			root = new GameObject("ObjectPool").transform;
			Object.DontDestroyOnLoad(root.gameObject);
		}
		obj.SetActive(false);
		obj.transform.SetParent(root);
		if (!pools.TryGetValue(prefabs[obj], out var pool)) pools[prefabs[obj]] = pool = new Stack<GameObject>();
		pool.Push(obj);
	}
}

namespace SimpleJSON {
	public class JSONNode {
		internal JsonElement element;
		public JSONNode this[string key] => new JSONNode { element = element.ValueKind == JsonValueKind.Object && element.TryGetProperty(key, out var v) ? v : default };
		public string Value => element.ValueKind == JsonValueKind.String ? element.GetString() : element.ValueKind == JsonValueKind.Undefined ? "" : element.GetRawText();
		public int AsInt => element.ValueKind == JsonValueKind.Number ? element.GetInt32() : 0;
		public JSONArray AsArray => new JSONArray { element = element };
	}
	public class JSONArray : JSONNode, IEnumerable<JSONNode> {
		public JSONNode this[int index] => new JSONNode { element = element[index] };
		public IEnumerator<JSONNode> GetEnumerator() {
			foreach (var item in element.EnumerateArray()) yield return new JSONNode { element = item };
		}
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}
	public static class JSON {
		public static JSONNode Parse(string json) => new JSONNode { element = JsonDocument.Parse(json).RootElement };
	}
}
