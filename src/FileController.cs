/*
 * Persists the ads configuration and images. Generic XmlSerializer round trips go to
 * <persistentDataPath>/<name>.xml, and text and textures load from Unity Resources. PNGs are
 * written to persistent storage, or outside play mode into the project's AdsSDK/Resources folder.
 * ReadImageFromReources checks persistent storage first, so an image saved during play shadows the
 * bundled copy.
 */
using UnityEngine;
using System.IO;
using System.Xml.Serialization;
using System;

public class FileController {

	public FileController() {
	}

	#region CreateFile

	public static void CreateFile<T>(string fileName, T t) {
		XmlSerializer serializer = new XmlSerializer(typeof(T));
		Stream stream = new FileStream(GetPath(fileName), FileMode.Create);
		serializer.Serialize(stream, t);
		stream.Close();
	}

	public static T ReadFile<T>(string fileName) {
		if (!File.Exists(GetPath(fileName))) {
			// For a reference type T, ChangeType of null yields null, so callers compare the
			// result with null to detect a missing file.
			return (T)Convert.ChangeType(null, typeof(T));
		}
		XmlSerializer serializer = new XmlSerializer(typeof(T));
		Stream stream = new FileStream(GetPath(fileName), FileMode.Open);
		T t = (T)serializer.Deserialize(stream);
		stream.Close();
		return t;
	}
	#endregion

	#region General
	/// <summary>
	/// Example: fileName "AdsInfor" gives "&lt;persistentDataPath&gt;/AdsInfor.xml". The path is
	/// logged on every call, including each existence check in ReadFile.
	/// </summary>
	public static string GetPath(string fileName) {
		Debug.Log(string.Format("{0}/{1}.xml", Application.persistentDataPath, fileName));
		return string.Format("{0}/{1}.xml", Application.persistentDataPath, fileName);
	}
	#endregion

	#region Save File
	public static void SaveToResource(string fileName, string data) {
		File.WriteAllText(string.Format("{0}/AdsSDK/Resources/{1}.xml", Application.dataPath, fileName), data);
	}
	#endregion


	#region ReadFile

	public static string ReadFromResource(string fileName) {
		return Resources.Load<TextAsset>(fileName).text;
	}

	public static void SaveImageToResources(string textureName, Texture2D texture) {
		byte[] bytes = texture.EncodeToPNG();
		string filePath = Path.Combine(Application.persistentDataPath, textureName + ".png");

		if (!Application.isPlaying) {
			filePath = Path.Combine(Application.dataPath + "/AdsSDK/Resources/MoregameImages/", textureName + ".png");
		}
		File.WriteAllBytes(filePath, bytes);
	}

	public static Texture2D ReadImageFromReources(string textureName) {
		string filePath = Path.Combine(Application.persistentDataPath, textureName + ".png");
		if (File.Exists(filePath)) {
			Debug.Log("Read moregame from memory");
			// The 300x300 size is only a starting size; LoadImage replaces it with the PNG's own
			// dimensions.
			var texture = new Texture2D(300, 300);
			texture.LoadImage(File.ReadAllBytes(filePath));
			return texture;
		}
		Debug.Log("Read moregame from resources folder");
		return Resources.Load<Texture2D>("MoregameImages/" + textureName);
	}
	#endregion
}
