using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Play HUD rating: three stars, then three crowns, lit one by one during a round.
/// </summary>
public class Stars_GUI : MonoBehaviour {

    // Stars 1-3, then crowns 1-3.
    public List<Image> listStars = new List<Image>();

    private int current_stars;

    public void RestartStars() {
        current_stars = 0;
        foreach (Image img in listStars) {
            img.enabled = false;
        }
    }

    /// <summary>
    /// Lights the next star or crown, up to 6, and keeps the song's best rating saved.
    /// </summary>
    public void StarsInit() {
        if (current_stars >= 6) {
            return;
        }
        listStars[current_stars].enabled = true;
        current_stars++;

        // current_song_id is 1-based.
        SongData current_song = SongController.listLoadedSongDatas[Core.GetInstance().current_song_id - 1];
        if (current_stars > current_song.stars) {
            current_song.stars = current_stars;
            SaveManager.GetInstance().SM_setSongsData ();
        }
    }

    public int GetCurrentStars() {
        return current_stars;
    }
}
