	/// <summary>
	/// Holds one song's id, open flag, stars, price, names and JSON.
	/// </summary>
	public class SongData {
        public int id_song;
        public bool isOpen;
        public int stars;
        public int price_song;
        public string name_singer;
        public string name_song;
        public string song_data;
    }
