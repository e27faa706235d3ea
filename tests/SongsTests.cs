using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

public class SongsTests
{
    [Fact]
    public void CoreLoadsEveryShippedSongAndGetSongKeepsTheSecondHandInStep()
    {
        TestGame.NewPrefs();
        TestGame.Open();

        int shipped = Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources"), "Song_*.txt").Length;
        Assert.Equal(10, shipped);
        Assert.Equal(shipped, SongController.listLoadedSongDatas.Count);
        for (int id = 1; id <= shipped; id++)
        {
            SongData sd = SongController.listLoadedSongDatas[id - 1];
            string[] head = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "Song_" + id + ".txt")).Split("<>")[0].Split('^');
            Assert.Equal((id, head[0], head[1]), (sd.id_song, sd.name_singer, sd.name_song));

            // GetSong throws when a song runs out of second-hand slots; the last tile's last
            // second-hand note is the last one written when both passes count alike.
            Dictionary<int, VerseOf> verses = SongController.GetSong(id);
            Assert.True(verses.Values.Sum(v => v.listFirstHand.Count) >= 30);
            string[] musics = sd.song_data.Split("\"musics\":")[1].Split("\"speed\"");
            for (int v = 0; v < verses.Count; v++)
            {
                string second = musics[v + 1].Split("\",\"")[1].Split('"')[0];
                string lastWritten = second.Split(',').Last().Split('[')[0];
                Note lastTile = verses[v].listFirstHand.Last();
                Assert.Equal(lastWritten, lastTile.listSecondNotes.Last().note);
            }
        }

        // A KL in the second hand takes three slots, so the tile after it gets its own note.
        SongController.listLoadedSongDatas.Add(new SongData { id_song = shipped + 1,
            song_data = "{\"musics\":[{\"baseBeats\":\"0.5\",\"speed\":3,\"scores\":[\"(c1.e1)[KL],d1[L]\",\"c[KL],d[L]\"]}]}" });
        List<Note> notes = SongController.GetSong(shipped + 1)[0].listFirstHand;
        Assert.Equal(new[] { "c", "", "" }, notes[0].listSecondNotes.Select(n => n.note));
        Assert.Equal("d", notes[1].listSecondNotes.Single().note);
    }
}
