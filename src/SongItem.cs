/*
 * One row of the song list. It shows a song's stars or crowns, switches between its open and
 * locked looks, and passes play and buy presses to Core together with the row's id_song. InitStars
 * maps a progress count of 0 to 6 onto three star images and three crown images. UpdateOpenStatus
 * reads isOpen, so isOpen must be set before it is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class SongItem : MonoBehaviour
{
    public Text songName;
    public Text songDesc;
    public Text songNumber;
    public Text songPrice;

    public GameObject left_block_active;
    public GameObject left_block_passive;
    public GameObject play_btn;
    public GameObject buy_btn;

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

    public int id_song;
    public int count_open_stars;
    public bool isOpen;
    public bool isActive;

    public void InitStars(int _count)
    {
        count_open_stars = _count;
        // Counts of 3 or less show the grey star outlines; counts of 4 and above show grey crowns
        // instead.
        if (count_open_stars < 4)
        {
            star_1_off.gameObject.SetActive(true);
            star_2_off.gameObject.SetActive(true);
            star_3_off.gameObject.SetActive(true);
            corona_1_off.gameObject.SetActive(false);
            corona_2_off.gameObject.SetActive(false);
            corona_3_off.gameObject.SetActive(false);
        }
        else
        {
            star_1_off.gameObject.SetActive(false);
            star_2_off.gameObject.SetActive(false);
            star_3_off.gameObject.SetActive(false);
            corona_1_off.gameObject.SetActive(true);
            corona_2_off.gameObject.SetActive(true);
            corona_3_off.gameObject.SetActive(true);
        }
        star_1_on.enabled = false;
        star_2_on.enabled = false;
        star_3_on.enabled = false;
        corona_1_on.enabled = false;
        corona_2_on.enabled = false;
        corona_3_on.enabled = false;
        // For example, 2 lights stars 1 and 2, 5 hides the star outlines and lights crowns 1 and
        // 2, and 6 lights all three crowns. Values above 6 light only crowns 1 and 2.
        if (count_open_stars >= 1 && count_open_stars <= 3)
        {
            star_1_on.enabled = true;
        }
        if (count_open_stars >= 2 && count_open_stars <= 3)
        {
            star_2_on.enabled = true;
        }
        if (count_open_stars == 3)
        {
            star_3_on.enabled = true;
        }

        if (count_open_stars >= 4)
        {
            corona_1_on.enabled = true;
        }
        if (count_open_stars >= 5)
        {
            corona_2_on.enabled = true;
        }
        if (count_open_stars == 6)
        {
            corona_3_on.enabled = true;
        }
    }

    public void UpdateOpenStatus()
    {
        // Open songs show the active block and the play button; locked songs show the passive
        // block and the buy button.
        if (isOpen)
        {
            left_block_active.SetActive(true);
            left_block_passive.SetActive(false);
            play_btn.SetActive(true);
            buy_btn.SetActive(false);
        }
        else
        {
            left_block_active.SetActive(false);
            left_block_passive.SetActive(true);
            play_btn.SetActive(false);
            buy_btn.SetActive(true);
        }
    }

    public void PlaySong()
    {
        Core.GetInstance().Play_btn(id_song);
    }
    public void OpenSong()
    {
        Core.GetInstance().StoreBuy(id_song,this);
    }
}
