using System.Text.Json;

namespace G_Judge;

/// <summary>
/// The judge's settings. They are kept in a small JSON file in the user's local application data
/// folder (MAUI's Preferences has no implementation on this target), so saved values survive a
/// restart. Public fields (the colours and BusyUpdating) are not stored.
/// </summary>
public class Settings
{
	public string DBServer { get; set; } = "";
	public string DBName { get; set; } = "";
	public string DBUser { get; set; } = "";
	public string MyIPAddr { get; set; } = "";
	public int Panel { get; set; } = 1;
	public int JudgeNumber { get; set; } = 1;
	public int PassNumber { get; set; } // 0 = All
	public int TextScale { get; set; } = 100;

	/// <summary>Set while settings are changed from elsewhere, so open pages skip their redraw.</summary>
	public bool BusyUpdating;

	public Color ButtonBGColor = Colors.Silver;
	public Color MainBGColor = Colors.White;
	public Color ScoreFGColor = Colors.Orange; // highlight
	public Color ScoreBGColor = Colors.SteelBlue;

	private static string FilePath => Path.Combine(
		Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "G_Judge", "settings.json");

	public double ActualTextScale(double baseSize, int scale) => baseSize * scale / 100;

	public void SaveSettings()
	{
		Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
		File.WriteAllText(FilePath, JsonSerializer.Serialize(this));
	}

	public void LoadSettings()
	{
		var stored = File.Exists(FilePath) ? JsonSerializer.Deserialize<Settings>(File.ReadAllText(FilePath)) : new Settings();
		DBServer = stored.DBServer;
		DBName = stored.DBName;
		DBUser = stored.DBUser;
		MyIPAddr = stored.MyIPAddr;
		Panel = stored.Panel;
		JudgeNumber = stored.JudgeNumber;
		PassNumber = stored.PassNumber;
		TextScale = stored.TextScale;
	}
}
