/*
 * One verse: its first-hand notes, base beat, camera speed and index.
 */
using System.Collections.Generic;
public class VerseOf
{
    public VerseOf(){}
    public int id;
    public List<Note> listFirstHand = new List<Note>();
    public string baseBeats;
    public int speed;
}
