	/// <summary>
	/// Wraps one second-hand note string taken from a verse's slot list.
	/// </summary>
	public class SecondHandNote
    {
        public string note;
        public SecondHandNote(string _note)
        {
            note = _note;
        }
    }
