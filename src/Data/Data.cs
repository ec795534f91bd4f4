namespace Data
{
	/// <summary>
	/// One stored board: mazeStr holds two decimal digits a cell, row-major, width cells a row.
	/// </summary>
	public class Level
	{
		public int seed;
		public int width;
		public int beginIndex;
		public int endIndex;
		public string mazeStr;
		public string key;
	}

	public class Package
	{
		public Level[] mazes;
		public int index;
	}

	public class PlayData
	{
		public string key;
		/// <summary>
		/// Not stored: DataBuilder neither writes nor reads it.
		/// </summary>
		public Record record = new Record();
	}

	public class Record
	{
		public bool EnablePreviousPath = true;
	}

	public class Root
	{
		/// <summary>
		/// The game's current data.
		/// </summary>
		public static Root Data = new Root();

		public PlayData data = new PlayData();
		public Package[] classic;
	}
}
