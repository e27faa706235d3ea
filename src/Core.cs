/*
 * Acts as the scene-wide hub: it registers itself as the object returned by GetInstance, loads
 * song data in Awake, then loads saves and builds the menu in Start, and holds the references that
 * other components reach through it. Screen changes run through a black fader driven in Update. A
 * button sets a flag and darkens the screen. When the screen is fully dark, PlayAfterFinishAnim
 * swaps the menu, play field or game-over panel and fades back in. It also spends the saved total
 * score on store purchases and ad removal, writing each change through SaveManager.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Core : MonoBehaviour {

    //Links
    public GameObject effect_bonus;
    public GameObject effect_finger_miss;
    public GameObject effect_note_miss;
    public ParticleSystem num_effect_3;
    public ParticleSystem num_effect_5;
    public ParticleSystem num_effect_7;
    public MoveCamera mc_MoveCamera;
    public PlayMap mc_PlayMap;
    public Menu_GUI mc_Menu_GUI;
    public GameOver_GUI mc_GameOver_GUI;
    public Stars_GUI mc_Stars_GUI;
    public GameObject endless;
    //Static
    public Text score_GUI;
    public Text total_score_GUI;
    public Image sp_fader;

    /// <summary>
    /// Song id chosen in the menu. Ids start at 1, so lookups into
    /// SongController.listLoadedSongDatas subtract one.
    /// </summary>
    public int current_song_id;
    /// <summary>
    /// isFaderActive runs the fade in Update, and isFade picks its direction: true darkens toward
    /// alpha 1, false clears toward 0. isBackActive and isRetryActive tell PlayAfterFinishAnim
    /// which screen to switch to, and are cleared after every switch.
    /// </summary>
    private bool isFaderActive;
    private bool isFade;
    private bool isBackActive;
    private bool isRetryActive;

    public List<StoreData> listStoreDatas = new List<StoreData>();

    //Singleton
    private static Core instance;
    public static Core GetInstance()
    {
        return instance;
    }

    /// <summary>
    /// Set in Awake so that GetInstance is ready for other components' Start and Update. Song data
    /// is loaded here so that Start can build the menu from it.
    /// </summary>
    void Awake () {
        instance = this;

        SongController.LoadSongDatas();
    }

    void Start() {

        // Saves are loaded before InitSongsUI so that each song item shows its stored open state
        // and stars.
        SaveManager.GetInstance().LoadSongSaves();
        mc_Menu_GUI.InitSongsUI();

        StaticUserData.total_score = SaveManager.GetInstance().SM_getTotalScore();
        UpdateScores();

    }
    void Update () {
        if(Input.GetKeyDown(KeyCode.Escape)) {
            Application.Quit();
        }

        if (isFaderActive) {
            int direction = -1;
            if (isFade) {
                direction = 1;
            }
            // Alpha changes by 3 per second, so a full fade takes about a third of a second; at 60
            // fps each frame moves it by 0.05. The value is not clamped and can pass 1 or 0 by one
            // step.
            sp_fader.color = new Color (0, 0, 0, sp_fader.color.a + Time.deltaTime * direction * 3);
            if (isFade) {
                // isFaderActive is cleared before the event fires, so each fade finishes exactly
                // once.
                if (sp_fader.color.a >= 1) {
                    isFaderActive = false;
                    FadeFinishEvent (isFade);
                }
            } else {
                if (sp_fader.color.a <= 0) {
                    isFaderActive = false;
                    FadeFinishEvent (isFade);
                }
            }
        }
    }

    public void SocialShare_btn() {
        string subj = "My best score";
        string body = "My record score in 'Piano II' " + StaticUserData.total_score;

        if (Application.systemLanguage == SystemLanguage.Russian || Application.systemLanguage == SystemLanguage.Ukrainian || Application.systemLanguage == SystemLanguage.Belarusian) {
            subj = "Мой рекорд";
            body = "Мой рекорд в 'Piano II' " + StaticUserData.total_score;
        }
        // Subject and body are percent-escaped so that spaces and non-ASCII letters survive inside
        // the mailto URI.
        Application.OpenURL ("mailto:?subject=" + System.Uri.EscapeDataString (subj) + "&body=" + System.Uri.EscapeDataString (body));
    }

    public void Like_btn() {
        SoundController.instance.PlaySingle (SoundController.SingleType.MENU_CLICK);
        Application.OpenURL ("market://details?id=com.DalreVia.GuitarTiles");
    }
    public void MoreGame_btn() {
        SoundController.instance.PlaySingle (SoundController.SingleType.MENU_CLICK);
    }
    public void RemoveAd_btn() {
        SoundController.instance.PlaySingle (SoundController.SingleType.MENU_CLICK);
        // Removing ads costs 20000 points, and the "Ads" preference set here is what OpenAds_Store
        // checks to stay closed. Below 20000, nothing changes.
        if(StaticUserData.total_score >= 20000) {
            StaticUserData.total_score -= 20000;
            PlayerPrefs.SetInt ("Ads", 1);
            mc_Menu_GUI.CloseAds_Store ();
            UpdateScores ();
            SaveManager.GetInstance().SM_setTotalScore (StaticUserData.total_score);
        }
    }

    public void FaderShow() {
        isFaderActive = true;
        isFade = false;
    }
    public void FaderHide() {
        isFaderActive = true;
        isFade = true;
    }
    /// <summary>
    /// Only the end of a darkening fade triggers the screen switch; the end of a clearing fade does
    /// nothing.
    /// </summary>
    private void FadeFinishEvent(bool _status) {
        if (_status) {
            PlayAfterFinishAnim ();
        }
    }

    public void Play_btn(int _id_song) {
        SoundController.GetInstance ().PlaySingle (SoundController.SingleType.MENU_CLICK);
        current_song_id = _id_song;
        FaderHide ();
    }

    /// <summary>
    /// Runs with the screen fully dark. If the menu is visible, a new song starts. Otherwise the
    /// retry flag restarts the map, or else the back flag clears the map and returns to the menu.
    /// With neither flag set, nothing is swapped, but the fade back still runs.
    /// </summary>
    public void PlayAfterFinishAnim() {
        if (mc_Menu_GUI.gameObject.activeSelf) {
            mc_PlayMap.StartGenerate ();
            mc_Menu_GUI.gameObject.SetActive (false);
            score_GUI.gameObject.SetActive (true);
            score_GUI.text = "0";
        }else {
            if (isRetryActive) {
                mc_PlayMap.Restart ();
                mc_GameOver_GUI.gameObject.SetActive (false);
                score_GUI.text = "0";
            } else {
                if (isBackActive) {
                    mc_PlayMap.ClearMap ();
                    score_GUI.gameObject.SetActive (false);
                    mc_GameOver_GUI.gameObject.SetActive (false);
                    mc_Menu_GUI.gameObject.SetActive (true);
                    mc_Menu_GUI.UpdateMenu ();

                }
            }
        }
        FaderShow ();
        isRetryActive = false;
        isBackActive = false;
    }

    /// <summary>
    /// The flag is set after FaderHide starts. This works because the flag is only read once the
    /// fade finishes, on a later frame.
    /// </summary>
    public void Ratry_btn() {
        FaderHide ();
        isRetryActive = true;
    }
    public void BackTomenu_btn() {
        FaderHide ();
        isBackActive = true;
    }

    public void UpdateScores() {
        score_GUI.text = StaticUserData.score.ToString ();
        total_score_GUI.text = StaticUserData.total_score.ToString ();
    }

    /// <summary>
    /// Ids are 1-based here (index _id_song - 1). When the price can't be paid, nothing is opened,
    /// but the score text and both saves are still written.
    /// </summary>
    public void StoreBuy(int _id_song, SongItem _sng) {
        int price = GetStorePriceFromId (_id_song);
        if (StaticUserData.total_score >= price) {
            StaticUserData.total_score -= price;

            _sng.isOpen = true;
            _sng.InitStars (0);
            _sng.UpdateOpenStatus ();
            SongController.listLoadedSongDatas [_id_song - 1].isOpen = true;
            SongController.listLoadedSongDatas [_id_song - 1].stars = 0;
        }
        UpdateScores ();
        SaveManager.GetInstance().SM_setSongsData ();
        SaveManager.GetInstance().SM_setTotalScore (StaticUserData.total_score);
    }

    /// <summary>
    /// Ids above the list length fall back to the last entry's price. Otherwise the entry with a
    /// matching id_item wins, and 0 is returned when none matches. Example: with 5 entries, id 8
    /// gets entry 5's price, while id 3 is searched by id_item rather than by position.
    /// </summary>
    public int GetStorePriceFromId(int _id) {
        if(listStoreDatas.Count < _id) {
            return listStoreDatas[listStoreDatas.Count - 1].price_item;
        }else {
            foreach(StoreData sd in listStoreDatas) {
                if(sd.id_item == _id) {
                    return sd.price_item;
                }
            }
        }
        return 0;
    }

    public void IntersistentShowAtWait() {
    }
}
