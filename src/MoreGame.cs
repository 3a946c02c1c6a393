/*
 * Runs the more-games panel. It downloads one icon per game into Textures by each game's Index.
 * Once every download has finished or fallen back, it fills and animates the item slots. Each icon
 * is also saved as a PNG so a later failed download can reuse it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class MoreGame : MonoBehaviour {

	public static MoreGame Instance;

	public MoreGameItem[] Moregames;
    public Texture2D[] Textures;
	
	public bool IsDone;
	List<MoreGameInfor> _infors;
	int _loaded;
	
	void Awake()
	{

		Instance = this;
		// Hides the first two slots until the icons arrive; Moregames needs at least two entries.
		for (int i = 0; i < 2;i++)
		{
			Moregames[i].enabled = false;
			Moregames[i].transform.GetChild(0).GetComponent<Text>().enabled = false;
		}
	}
	

	public void LoadMoreGame(List<MoreGameInfor> moreGames)
	{        
        _infors = moreGames;
        // Sized past the highest Index, so that Textures[Index] holds the icon of that item.
        Textures = new Texture2D[moreGames.Max(m => m.Index) + 1];
		for (int i = 0; i < moreGames.Count; i++)
		{
            StartCoroutine(LoadImage(moreGames[i].GameIcon, moreGames[i].ResourceName, moreGames[i].Index));
        }

	}

    IEnumerator LoadImage(string link, string moreName, int index)
	{
        WWW client = new WWW(link);
        yield return client;
        if (client.error == null)
        {
            Textures[index] = client.texture;
            FileController.SaveImageToResources(moreName, client.texture);
        }
        else
        {
            // On a failed download the icon comes from the saved PNG or the Resources copy, and is
            // then saved again to persistent storage.
            Textures[index] = FileController.ReadImageFromReources(moreName);
            FileController.SaveImageToResources(moreName, Textures[index]);

        }
        // _loaded counts finished downloads, successful or not; the panel shows when the last one
        // completes, in whatever order they arrive.
        if (++_loaded == _infors.Count)
            ShowMoreGame();
    }

	/// <summary>
	/// Once every icon has loaded or fallen back, each slot shows the game of the same index.
	/// </summary>
	void ShowMoreGame()
	{
		IsDone = true;
		for (int i = 0; i < Moregames.Length && i < _infors.Count; i++)
		{
			Moregames[i].Init(_infors[i]);
			Moregames[i].enabled = true;
			Moregames[i].PlayerAnimation();
		}
	}

	public static void HideMoreGame()
	{
		if (Instance != null)
		{
			for (int i = 0; i < Instance.Moregames.Length; i++)
				Instance.Moregames[i].enabled = false;
		}
	}
}
[System.Serializable]
public class MoreGameInfor
{
    public string GameName;
	public int Index;
    public string GameLink;
    public string GameIcon;
    public string ResourceName;

}
