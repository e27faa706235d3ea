/*
 * Fills the game-over panel for the song in Core.current_song_id: its name, a star or corona
 * rating, the run score and the new total. It also folds the run score into the saved total and
 * refreshes the matching song item in the menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameOver_GUI : MonoBehaviour {

    public Text songName_txt;

    public Image star_1_on;
    public Image star_2_on;
    public Image star_3_on;

    public Image star_1_off;
    public Image star_2_off;
    public Image star_3_off;

    public Image corona_1_on;
    public Image corona_2_on;
    public Image corona_3_on;

    public Image corona_1_off;
    public Image corona_2_off;
    public Image corona_3_off;

    public Text score_txt;
    public Text total_score_txt;
	
    public void InitGameOver() {
        SongData current_song = SongController.listLoadedSongDatas[Core.GetInstance().current_song_id - 1];

        songName_txt.text = current_song.name_song;

        // Ratings 0 to 3 use the star row, and 4 to 6 use the corona row. Only the chosen row's
        // off images are shown, as backgrounds.
        if (current_song.stars < 4) {
            star_1_off.gameObject.SetActive (true);
            star_2_off.gameObject.SetActive (true);
            star_3_off.gameObject.SetActive (true);

            corona_1_off.gameObject.SetActive (false);
            corona_2_off.gameObject.SetActive (false);
            corona_3_off.gameObject.SetActive (false);
        } else {
            star_1_off.gameObject.SetActive (false);
            star_2_off.gameObject.SetActive (false);
            star_3_off.gameObject.SetActive (false);

            corona_1_off.gameObject.SetActive (true);
            corona_2_off.gameObject.SetActive (true);
            corona_3_off.gameObject.SetActive (true);
        }

        star_1_on.enabled = false;
        star_2_on.enabled = false;
        star_3_on.enabled = false;

        corona_1_on.enabled = false;
        corona_2_on.enabled = false;
        corona_3_on.enabled = false;

        // The on images fill up to the rating. For example, stars 2 lights star_1_on and
        // star_2_on, and stars 5 lights corona_1_on and corona_2_on.
        if (current_song.stars >= 1 && current_song.stars <= 3) {
            star_1_on.enabled = true;
        }
        if (current_song.stars >= 2 && current_song.stars <= 3) {
            star_2_on.enabled = true;
        }
        if (current_song.stars == 3) {
            star_3_on.enabled = true;
        }

        if (current_song.stars >= 4) {
            corona_1_on.enabled = true;
        }
        if (current_song.stars >= 5) {
            corona_2_on.enabled = true;
        }
        if (current_song.stars == 6) {
            corona_3_on.enabled = true;
        }

        // The run score is added to the total and then zeroed, so a second call for the same run
        // adds nothing more.
        StaticUserData.total_score += StaticUserData.score;
        score_txt.text = StaticUserData.score.ToString ();
        total_score_txt.text = StaticUserData.total_score.ToString ();
        StaticUserData.score = 0;
        SaveManager.GetInstance().SM_setTotalScore (StaticUserData.total_score);

        // The song's item may be in the visible list or in the recycled buffer. The first item
        // with a matching id is updated, and the method returns.
        foreach (SongItem si in Core.GetInstance().mc_Menu_GUI.listSongItems) {
            if(si.id_song == current_song.id_song) {
                si.InitStars (current_song.stars);
                return;
            }
        }
        foreach (SongItem si in Core.GetInstance().mc_Menu_GUI.listBufferSongItems) {
            if (si.id_song == current_song.id_song) {
                si.InitStars (current_song.stars);
                return;
            }
        }
    }
}
