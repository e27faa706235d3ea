/*
 * Holds one parsed first-hand entry: its code, delay, first-hand sounds and second-hand notes.
 */
using System.Collections.Generic;
	public class Note {
        public Note(){}
        public string cod;
        public float time_delay_for_firsthand_notes;
        public List <string> listNotesFirstHand = new List<string>();
        public List<SecondHandNote> listSecondNotes = new List<SecondHandNote>();
    }
