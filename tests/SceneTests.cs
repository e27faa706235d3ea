/*
 * Checks the menu built from saved prefs and the switch into play. A total of 150 and a SongsData
 * with nine entries are saved before opening, and the menu rows are checked for stars, prices and
 * Buy or Play. Play on an unbought song leaves the fader alone, while play on song 1 leads to the
 * play screen. The test then checks that song's first ten tiles against the song's own notes,
 * their lanes and their stacking.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class SceneTests
{
    [Fact]
    public void MenuListsTheSongsAsSavedAndPricedAndPlayFadesToTheSongsTiles()
    {
        TestGame.NewPrefs();
        PlayerPrefs.SetInt("total_score", 150);
        // Saved before the tenth song was added: the nine saved songs keep their stars and purchases.
        PlayerPrefs.SetString("SongsData", "2,True^0,True^0,True^0,False^1,True^0,False^0,False^0,False^0,False^");
        GameScene game = TestGame.Open();

        string menu = TestGame.Look(game);
        Assert.Contains("menu  total 150", menu);
        Assert.Contains("#1 Ode to Joy - L. van Beethoven  price 0  Play  stars **-", menu);
        Assert.Contains("#4 Frere Jacques - Traditional  price 200  Buy  stars ---", menu);
        Assert.Contains("#5 Jingle Bells - J. L. Pierpont  price 400  Play  stars *--", menu);
        Assert.Contains("#7 Au Clair de la Lune - Traditional  price 800  Buy", menu);
        Assert.DoesNotContain("#8", menu);
        Assert.Contains("fps 60 fps", menu);

        // Song 4 is saved as not bought, so clicking play on it leaves the fader's alpha at 0.
        TestGame.Capture(() => game.Run("click play 4"));
        Assert.Equal(0, game.core.sp_fader.color.a);
        game.Run("click play 1");
        game.Run("frames 30");
        string play = TestGame.Look(game);
        Assert.DoesNotContain("menu", play);
        Assert.Contains("play  score 0", play);

        // Ten tiles from the start of song 1, each stacked on the one before (a pair of M
        // tiles shares a row), in other lanes than its neighbour.
        List<Note> song = SongController.GetSong(1)[0].listFirstHand;
        List<NodeData> work = game.core.mc_PlayMap.listNodesInWork;
        Assert.Equal(10, work.Count);
        for (int i = 0; i < work.Count; i++)
        {
            Assert.Equal(song[i].cod + "_0.5", work[i].cod_id);
            Assert.Equal(song[i].listNotesFirstHand, work[i].mc_Note.listNotesFirstHand);
            Assert.False(work[i].isUse);
            if (i == 0) continue;
            Assert.NotEqual(work[i - 1].way, work[i].way);
            // A tile must start at the top point of the tile before it, except that the second M
            // of a pair shares the first M's bottom y; positions are compared to three decimals.
            float below = work[i].cod_id == "M_0.5" && work[i - 1].cod_id == "M_0.5" ? work[i - 1].tr.position.y : work[i - 1].top_point.position.y;
            Assert.Equal(below, work[i].tr.position.y, 3);
        }
        var first = game.ScreenRect(work[0]);
        Assert.Contains($"  L_0.5 lane {work[0].way} new  x {first.x0:0}..{first.x1:0} y 320..500", play);
    }
}
