/*
 * Loads song files from Unity Resources and turns one song's JSON into verses of notes for play.
 * LoadSongDatas reads Song_1, Song_2 and so on into listLoadedSongDatas, and GetSong later parses
 * one of them by its 1-based id. Each verse is parsed in two passes. The second-hand scores are
 * first expanded into a flat list of slots; the first-hand scores are then read in order, and each
 * note takes its share of those slots by its length code. GetCountNoteInCode gives the slot count
 * for one code, and both passes use it so that slot producers and readers stay in step.
 */
using System.Collections.Generic;
using LitJson;
using System;
using UnityEngine;

	public static class SongController {
    public static List<SongData> listLoadedSongDatas = new List<SongData>();
    public static void LoadSongDatas()
    {
        // Song ids run from 1 and match the resource number, so GetSong finds id n at index n - 1.
        // Loading stops at the first missing or empty file, so no song after a gap in the
        // numbering is loaded.
        for (int i = 1; i <= 199; i++)
        {
            TextAsset jsonFile = Resources.Load("Song_" + i) as TextAsset;
            if (jsonFile == null || string.IsNullOrEmpty(jsonFile.text))
            {
                Debug.Log("Такого уровня нету");
                return;
            }
            else
            {
                // The file text splits on <> into a header, holding singer and song name separated
                // by ^, and the song JSON.
                string[] spl_data = jsonFile.text.Split(new string[] { "<>" }, StringSplitOptions.RemoveEmptyEntries);
                // Before parsing, semicolons become commas and all whitespace and backslashes are
                // removed. Every quote-plus-quote sequence is also dropped, which joins two quoted
                // pieces into one string.
                string clear_song = spl_data[1].Replace(";", ",").Replace(" ", string.Empty).Replace("\t", string.Empty)
                    .Replace("\n", string.Empty).Replace("\r", string.Empty).Replace("\\", string.Empty).Replace("\"+\"", string.Empty);

                string[] nm_spl = spl_data[0].Split(new string[] { "^" }, StringSplitOptions.RemoveEmptyEntries);

                SongData sd = new SongData();
                sd.id_song = i;
                sd.name_singer = nm_spl[0];
                sd.name_song = nm_spl[1];
                sd.song_data = clear_song;
                listLoadedSongDatas.Add(sd);
            }
        }
    }

    public static Dictionary<int, VerseOf> GetSong(int _id)
    {
        List<string> listBaseBeatsNotesReturn = new List<string>();
        string[] _splits = { "," };
        // The JSON is parsed again on every call; its musics array has one entry per verse, each
        // with scores, baseBeats and speed.
        JsonData songData = JsonMapper.ToObject(listLoadedSongDatas[_id - 1].song_data);
        Dictionary<int, VerseOf> _listVerseReturn = new Dictionary<int, VerseOf>();
        for (int position_song = 0; position_song < songData["musics"].Count; position_song++)
        {
            // scores[1] holds the second-hand notes; this pass expands them into
            // listBaseBeatsNotesReturn, with one entry per slot.
            string result_notes_baseBeats = songData["musics"][position_song]["scores"][1].ToString();
            result_notes_baseBeats = result_notes_baseBeats.Replace(";",",");
            string[] components_for_song = result_notes_baseBeats.Split(_splits, StringSplitOptions.RemoveEmptyEntries);
            listBaseBeatsNotesReturn.Clear();
            for (int i = 0; i < components_for_song.Length; i++)
            {
                // A component without brackets keeps the note empty and the code U, which takes
                // one slot.
                string note = "empty";
                string code = "U";
                int cod_1 = components_for_song[i].IndexOf("[");
                if (cod_1 != -1)
                {

                    int cod_2 = components_for_song[i].IndexOf("]", cod_1);
                    int length_from_open = components_for_song[i].Length - cod_1 + 1;
                    int length_from_close = components_for_song[i].Length - cod_2;

                    // Takes the text between the brackets. For c5[KL], cod_1 is 2 and cod_2 is 5,
                    // so the length is 5 - 1 - 2 = 2, giving code KL and note c5.
                    code = components_for_song[i].Substring(cod_1 + 1, (length_from_open - length_from_close) - 2);
                    note = components_for_song[i].Substring(0, cod_1);
                }
                // Without a bracket code, one slot is used. Multi-letter codes sum their letter
                // counts from 0, as the first-hand pass does, so "KL" gives 2 + 1 = 3 slots.
                float iterator = 0f;
                // A code of four or more letters matches none of these branches and takes no
                // slots.
                if (code.Length == 1)
                {
                    iterator = GetCountNoteInCode(code);
                }
                if (code.Length == 2)
                {
                    iterator += GetCountNoteInCode(code.Substring(0, 1));
                    iterator += GetCountNoteInCode(code.Substring(1, 1));
                }
                if (code.Length == 3)
                {
                    iterator += GetCountNoteInCode(code.Substring(0, 1));
                    iterator += GetCountNoteInCode(code.Substring(1, 1));
                    iterator += GetCountNoteInCode(code.Substring(2, 1));
                }
                // j is compared with a float, so M (0.5) still takes one slot and K plus M (2.5)
                // takes three; the first slot holds the note and the rest hold empty strings.
                for (int j = 0; j < iterator; j++)
                {
                    if (j == 0)
                    {
                        listBaseBeatsNotesReturn.Add(note);
                    }
                    else
                    {
                        listBaseBeatsNotesReturn.Add(string.Empty);
                    }
                }

            }

            List<Note> _listNotes = new List<Note>();
            VerseOf _vOf = new VerseOf();
            // Read position in the slot list, shared by all first-hand notes of this verse.
            int second_pos = 0;
            //берем базовую длину
            _vOf.baseBeats = songData["musics"][position_song]["baseBeats"].ToString();
            //speed
            _vOf.speed = int.Parse(songData["musics"][position_song]["speed"].ToString());
            // Sets the camera speed as each verse is parsed, so the last verse's speed stays in
            // effect until the caller sets it again.
            Core.GetInstance().mc_MoveCamera.SetSpeedBeats(_vOf.speed);
            _vOf.id = position_song;

            //Берем скоры (0) и начинаем перебирать, деля на пары (1)
            string result_notes = songData["musics"][position_song]["scores"][0].ToString();
            result_notes = result_notes.Replace(";",",");
            string[] components = result_notes.Split(_splits, StringSplitOptions.RemoveEmptyEntries);
            //Сбрасываем таймер для первой руки
            int second_hand_dependece = 0;
            for (int position_notes = 0; position_notes < components.Length; position_notes++)
            {
                Note _note = new Note();
                string code = "U";
                // A component may begin with a delay, then dot-separated names in parentheses. The
                // delay is parsed with the invariant culture, so a dot is always the decimal
                // point, and an empty delay counts as 0; the names become the first-hand notes.
                if (components[position_notes].Contains("("))
                {
                    int d1 = components[position_notes].IndexOf("(");
                    int d2 = components[position_notes].IndexOf(")", d1);
                    int length_from_open = components[position_notes].Length - d1 + 1;
                    int length_from_close = components[position_notes].Length - d2;

                    string list_audio_nodes = components[position_notes].Substring(d1 + 1, (length_from_open - length_from_close) - 2);
                    string time_delay = components[position_notes].Substring(0, d1);
                    if(string.IsNullOrEmpty(time_delay))
                    {
                        time_delay = "0";
                    }
                    _note.time_delay_for_firsthand_notes = float.Parse(time_delay, System.Globalization.CultureInfo.InvariantCulture);
                    //Парсим или парсим получаем звуки первой руки
                    string[] components_for_first_notes = list_audio_nodes.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries);
                    for (int i = 0; i < components_for_first_notes.Length; i++)
                    {
                        _note.listNotesFirstHand.Add(components_for_first_notes[i]);
                    }
                }
                int cod_1 = components[position_notes].IndexOf("[");
                if (cod_1 != -1)
                {

                    int cod_2 = components[position_notes].IndexOf("]", cod_1);
                    int length_from_open = components[position_notes].Length - cod_1 + 1;
                    int length_from_close = components[position_notes].Length - cod_2;

                    code = components[position_notes].Substring(cod_1 + 1, (length_from_open - length_from_close) - 2);
                    // Without a parenthesised list, the text before the bracket is the only
                    // first-hand note.
                    if (!components[position_notes].Contains("("))
                    {
                        _note.listNotesFirstHand.Add(components[position_notes].Substring(0, cod_1));
                    }

                }
                else
                {
                    // With no bracket, the whole component becomes the code.
                    code = components[position_notes];
                }
                _note.cod = code;
                // Counted from 0 as in the second-hand pass, so "KK" consumes 4 second-hand slots.
                float iterator = 0;
                if (code.Length == 1)
                {
                    iterator = GetCountNoteInCode(code);
                }
                if (code.Length == 2)
                {
                    iterator += GetCountNoteInCode(code.Substring(0, 1));
                    iterator += GetCountNoteInCode(code.Substring(1, 1));
                }
                if (code.Length == 3)
                {
                    iterator += GetCountNoteInCode(code.Substring(0, 1));
                    iterator += GetCountNoteInCode(code.Substring(1, 1));
                    iterator += GetCountNoteInCode(code.Substring(2, 1));
                }
                for (int j = 0; j < iterator; j++)
                {
                    // A non-M note takes one slot for each counted slot and ends any run of M
                    // notes.
                    if (code != "M")
                    {
                        _note.listSecondNotes.Add(new SecondHandNote(listBaseBeatsNotesReturn[second_pos]));
                        second_pos++;
                        second_hand_dependece = 0;
                    }
                    // In a run of M notes, only the 1st, 3rd, 5th and so on take a slot, so two M
                    // notes share one; for M, M, M the counter reads 0, 1, 2 and notes 1 and 3
                    // take slots.
                    if (code == "M" && second_hand_dependece % 2 == 0)
                    {
                        _note.listSecondNotes.Add(new SecondHandNote(listBaseBeatsNotesReturn[second_pos]));
                        second_pos++;
                    }

                }
                if (code == "M")
                {
                    second_hand_dependece++;
                }
                _listNotes.Add(_note);
            }
            _vOf.listFirstHand = _listNotes;
            // Verses are keyed 0, 1, 2 and so on in file order, which PlayMap uses as consecutive
            // indexes.
            _listVerseReturn.Add(position_song, _vOf);
        }
        return _listVerseReturn;
    }

    //Используется для подсчета количества второй руки через код
    public static float GetCountNoteInCode(string _code)
    {
        // Slot counts are M 0.5, K 2, KM 3 and J 4; any other code counts 1.
        float _count = 1;
        if (_code == "M")
        {
            _count = 0.5f;
        }
        else
        {
            if (_code == "K")
            {
                _count = 2;
            }
            else
            {
                if (_code == "KM")
                {
                    _count = 3;
                }
                else
                {
                    if (_code == "J")
                    {
                        _count = 4;
                    }
                }
            }
        }
        return _count;
    }
    }
