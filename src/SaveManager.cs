	using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Keeps song unlock state and stars in PlayerPrefs under "SongsData" as "stars,isOpen^" per song,
/// in load order.
/// </summary>
public class SaveManager : MonoBehaviour {
    /// <summary>
    /// Set in Awake; GetInstance returns null before any instance wakes.
    /// </summary>
    static SaveManager instance;
    public static SaveManager GetInstance()
    {
        return instance;
    }
    void Awake()
    {
        instance = this;
    }


    public void LoadSongSaves()
    {    //Получаем данные из памяти
        string str_data = SM_getSongsResult();
        bool isDefaultSetSongData = true;
        if (str_data != "empty")
        {
            isDefaultSetSongData = false;
        }
        //Разделем по разделителю
        string[] songs = str_data.Split(new string[] { "^" }, StringSplitOptions.RemoveEmptyEntries);
        //Перебираем данные и устанавливаем, получая цену из стора
        for (int i = 0; i < SongController.listLoadedSongDatas.Count; i++)
        {
            SongData _sd = SongController.listLoadedSongDatas[i];

            int price = Core.GetInstance().GetStorePriceFromId(_sd.id_song);

            // A song with no saved entry (missing data, or a song added since the last save) gets
            // the defaults: free songs (price 0) open, stars 0. The saved entries are matched to
            // songs only by position.
            if (isDefaultSetSongData || i >= songs.Length)
            {
                _sd.isOpen = price == 0;
                _sd.stars = 0;
            }
            else
            {
                string[] _elements = songs[i].Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                // Entry format is stars first, then the bool text written by ToString, for example
                // "3,True".
                _sd.isOpen = bool.Parse(_elements[1]);
                _sd.stars = int.Parse(_elements[0]);
            }
            _sd.price_song = price;
        }
        if (isDefaultSetSongData)
        {
            // Defaults are written back only when nothing was stored, not when the stored list was
            // short.
            SM_setSongsData();
        }
    }

    public int SM_getTotalScore()
    {
        return PlayerPrefs.GetInt("total_score", 0);
    }
    public void SM_setTotalScore(int _score)
    {
        PlayerPrefs.SetInt("total_score", _score);
    }

    public void SM_setSongsData()
    {
        string str_result = string.Empty;
        List<SongData> _songs = SongController.listLoadedSongDatas;
        for (int i = 0; i < _songs.Count; i++)
        {
            str_result += _songs[i].stars + "," + _songs[i].isOpen.ToString() + "^";
        }
        PlayerPrefs.SetString("SongsData", str_result);
    }
    public string SM_getSongsResult()
    {
        return PlayerPrefs.GetString("SongsData", "empty");
    }
}
