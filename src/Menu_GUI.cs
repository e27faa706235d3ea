/*
 * Runs the menu's song list as a recycled scroll view: a fixed set of SongItem objects is shown in
 * 200-unit slots and reused as the content scrolls. mapScrollItems maps every song's slot y
 * position to the item in that slot, or to null. listSongItems holds the items in use, and
 * listBufferSongItems the spare ones parked off screen. InitSongsUI must run first to create the
 * slots; after that, OnScrollViewChange moves one item per call between the lists.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Menu_GUI : MonoBehaviour {


    /// <summary>
    /// Object references
    /// </summary>
    public GameObject song_item_ui;
    public RectTransform content_screoll_ui;

    /// <summary>
    /// User Objects
    /// </summary>
    [SerializeField]
    GameObject ads_store_obj;

    string currentUrlAds;

    /// <summary>
    /// Index of the topmost filled slot; OnScrollViewChange moves it by one per call.
    /// </summary>
    int lastScrollIndex = 0;
    public List<SongItem> listSongItems = new List<SongItem>();
    public List<SongItem> listBufferSongItems = new List<SongItem>();
    /// <summary>
    /// The key for slot k is k * -200 - 100, so slot 0 sits at -100 and slot 3 at -700.
    /// </summary>
    Dictionary<int, RectTransform> mapScrollItems = new Dictionary<int, RectTransform>();

    /// <summary>
    /// Main Func
    /// </summary>
    void Awake()
    {
    }

    public void OnScrollViewChange(Vector2 pos)
    {
        // Slot index from the content offset: y 880 gives (880 - 480) / 200 = 2. Offsets at or
        // below 480 give 0 or less.
        int currentSongIndex = (int)((content_screoll_ui.anchoredPosition.y - 480) / 200);
        if(currentSongIndex == lastScrollIndex || currentSongIndex < 0)
        {
            return;
        }
        // Stops once the items in use would run past the last slot.
        if (currentSongIndex + listSongItems.Count > mapScrollItems.Count)
        {
            return;
        }
        // Even if the index jumped several slots, only one step is taken here; later scroll events
        // continue the move.
        bool isDounset = lastScrollIndex > currentSongIndex;
        int currentPosition = 0;
        SongData songData;

        if (!isDounset)
        {
            lastScrollIndex += 1;
            // Scrolling down, with 7 items in use and lastScrollIndex going from 0 to 1: song
            // index 7 fills slot 7 at y -1500.
            currentPosition = ((lastScrollIndex - 1) * -200) - (100);
            songData = SongController.listLoadedSongDatas[lastScrollIndex + listSongItems.Count - 1];
        }
        else
        {
            // Scrolling up, the slot at the new lastScrollIndex gets the song with that same
            // index.
            lastScrollIndex -= 1;
            currentPosition = ((lastScrollIndex + listSongItems.Count) * -200) - (100);
            songData = SongController.listLoadedSongDatas[(lastScrollIndex)];
        }

        // The first spare item is rebound to the new song's data and moved into its slot.
        RectTransform rt = listBufferSongItems[0].GetComponent<RectTransform>();
        if(rt != null)
        {
            SongItem aSong = listBufferSongItems[0];
            aSong.id_song = songData.id_song;
            aSong.songNumber.text = songData.id_song.ToString();
            aSong.songName.text = songData.name_song;
            aSong.songDesc.text = songData.name_singer;
            aSong.songPrice.text = songData.price_song.ToString();
            aSong.isOpen = songData.isOpen;
            aSong.InitStars(songData.stars);
            aSong.UpdateOpenStatus();

            if (!isDounset)
            {
                mapScrollItems[(currentPosition) + ((listSongItems.Count)*-200)] = rt;
                rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, (currentPosition) + ((listSongItems.Count) * -200));
                listSongItems.Add(listBufferSongItems[0]);
                listBufferSongItems.RemoveAt(0);
            }
            else
            {
                mapScrollItems[((lastScrollIndex) * -200) - (100)] = rt;
                rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, ((lastScrollIndex) * -200) - (100));
                listSongItems.Add(listBufferSongItems[0]);
                listBufferSongItems.RemoveAt(0);
            }
        }

        // Clears up to 9 slots above lastScrollIndex and below lastScrollIndex + 6, leaving a
        // window of 7 slots. Each cleared item goes back to the buffer and is parked at y 500, and
        // its slot is set to null.
        for (int i = 1; i < 10; i++)
        {
            if ((lastScrollIndex - i) >= 0)
            {
                rt = mapScrollItems[((lastScrollIndex - i) * -200) - (100)];
                if (rt != null)
                {
                    listBufferSongItems.Add(rt.GetComponent<SongItem>());
                    listSongItems.Remove(rt.GetComponent<SongItem>());
                    rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, 500);
                    mapScrollItems[((lastScrollIndex - i) * -200) - (100)] = null;
                }
                
            }
            if ((lastScrollIndex +  7 - 1 + i) < mapScrollItems.Count)
            {
                rt = mapScrollItems[((lastScrollIndex + 7 - 1 + i) * -200) - (100)];
                if (rt != null)
                {
                    listBufferSongItems.Add(rt.GetComponent<SongItem>());
                    listSongItems.Remove(rt.GetComponent<SongItem>());
                    rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, 500);
                    mapScrollItems[((lastScrollIndex + 7 - 1 + i) * -200) - (100)] = null;
                }
            }
        }

    }


    /// <summary>
    /// Stars are redrawn from each item's count_open_stars, and MoveCamera's first border
    /// backgrounds are hidden.
    /// </summary>
    public void UpdateMenu()
    {
        for(int i = 0; i < listSongItems.Count; i++)
        {
            SongItem si = listSongItems[i];
            si.InitStars(si.count_open_stars);
        }

        for (int i = 0; i < Core.GetInstance().mc_MoveCamera.listBgs_borders_1.Count; i++)
        {
            Core.GetInstance().mc_MoveCamera.listBgs_borders_1[i].gameObject.SetActive(false);
        }

        Core.GetInstance().UpdateScores();
    }

    /// <summary>
    /// Ads
    /// </summary>
    public void CloseAds_Store() {
        ads_store_obj.SetActive (false);
    }

    public void OpenAds_Store() {
        // Stays closed once ads have been removed through Core.RemoveAd_btn.
        if(PlayerPrefs.GetInt("Ads", 0) == 1) {
            return;
        }
        ads_store_obj.SetActive (true);
    }

    public void InitSongsUI()
    {
        // Creates one empty slot per loaded song. Dictionary.Add rejects repeated keys, so this
        // must run only once.
        for (int i = 0; i < SongController.listLoadedSongDatas.Count; i++)
        {
            if (i == 0)
            {
                mapScrollItems.Add(-100, null);
            }
            else
            {
                mapScrollItems.Add(-100 + (i * -200), null);
            }
        }
        // Each item in use is bound to the song at its slot, counting from the slot the current
        // offset gives.
        int currentSongScrollIndex = (int)((content_screoll_ui.anchoredPosition.y - 480) / 200);
        for (int i = 0; i < listSongItems.Count; i++)
        {
            int currentPosition = ((currentSongScrollIndex + i) * -200) - (100);
            
            SongItem aSong = listSongItems[i];
            SongData songData = SongController.listLoadedSongDatas[currentSongScrollIndex + i];
            aSong.id_song = songData.id_song;
            aSong.songNumber.text = songData.id_song.ToString();
            aSong.songName.text = songData.name_song;
            aSong.songDesc.text = songData.name_singer;
            aSong.songPrice.text = songData.price_song.ToString();
            aSong.isOpen = songData.isOpen;
            aSong.InitStars(songData.stars);
            aSong.UpdateOpenStatus();

            RectTransform rt = mapScrollItems[currentPosition];

            // Only an empty slot takes the item, which is then moved to that slot's y.
            if (rt == null)
            {
                mapScrollItems[currentPosition] = listSongItems[i].GetComponent<RectTransform>();
                mapScrollItems[currentPosition].anchoredPosition = new Vector2(mapScrollItems[currentPosition].anchoredPosition.x, currentPosition);
            }
        }
    }
}
