/*
 * Drives the real settings page through MAUI's start-up path and checks what it shows, what it
 * stores in the settings file and what it writes to the test database. The constructor gives each
 * test a fresh settings folder, reset tables and cleared console output. Tests then call Store and
 * Start and tap or type through named views. Reconnection finishes later, so tests poll with Until
 * for the toast text or a 'Settings Changed' message. Tests share the console, the environment,
 * the database and the default messenger, so parallel runs are turned off.
 */
using CommunityToolkit.Mvvm.Messaging;
using G_Judge;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using MySqlConnector;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The settings page as the app starts it, against the MariaDB test database that .ci/run creates
/// (GJUDGE_TEST_SERVER, GJUDGE_TEST_DB and GJUDGE_TEST_USER name another).
/// </summary>
public class SettingsPageTests
{
	private static readonly string Server = Environment.GetEnvironmentVariable("GJUDGE_TEST_SERVER") ?? "127.0.0.1";
	private static readonly string Database = Environment.GetEnvironmentVariable("GJUDGE_TEST_DB") ?? "gjudge_test";
	private static readonly string User = Environment.GetEnvironmentVariable("GJUDGE_TEST_USER") ?? "gjudge";
	private static readonly StringWriter Output = new();

	private App app;
	private SettingsPage page;
	private readonly List<string> sent = [];

	static SettingsPageTests()
	{
		// Synchronized because reconnection continues asynchronously and may write toasts while a
		// test polls Output.
		Console.SetOut(TextWriter.Synchronized(Output));
	}

	public SettingsPageTests()
	{
		Output.GetStringBuilder().Clear();
		// On Unix, LocalApplicationData follows XDG_DATA_HOME, so each test reads and writes its
		// own settings.json in a new temporary folder.
		Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory().FullName);
		// Records the value of every SendItemMessage, such as 'Settings Changed', for the tests
		// that poll for it.
		WeakReferenceMessenger.Default.Register<SendItemMessage>(sent, (list, message) => sent.Add(message.Value));
		// One competition row whose last five values are the flags the reconnect test expects:
		// HasConcurrent, HasNumSkills, HasLabels, DMTFrom7 and DMTOneSkill.
		Sql("DELETE FROM panels; DELETE FROM competition; INSERT INTO competition VALUES " +
			"('Regional Cup', 'City Hall', '2026-12-12', TRUE, FALSE, TRUE, FALSE, 7)");
	}

	/// <summary>Starts the app as the platform does and returns its settings page.</summary>
	private SettingsPage Start()
	{
		app = (App)MauiProgram.CreateMauiApp().Services.GetRequiredService<IApplication>();
		var window = (Window)((IApplication)app).CreateWindow(null);
		// App's CreateWindow ignores its activation state, so null is enough; the page is also
		// kept in the page field for View and Lit.
		return page = (SettingsPage)((NavigationPage)window.Page).CurrentPage;
	}

	/// <summary>
	/// Writes a settings file as a saved page would. The defaults panel 3, judge 2, pass 4 show lit
	/// as P3 J2 R4.
	/// </summary>
	private static void Store(string server, string database, int panel = 3, int judge = 2, int pass = 4)
	{
		var settings = new Settings { DBServer = server, DBName = database, DBUser = User, MyIPAddr = "10.1.2.3",
			Panel = panel, JudgeNumber = judge, PassNumber = pass };
		settings.SaveSettings();
	}

	private static object Sql(string sql)
	{
		using var connection = new MySqlConnection($"Server={Server};Database={Database};User ID={User}");
		connection.Open();
		// Each call opens its own connection; ExecuteScalar returns null when no row comes back
		// and DBNull.Value for a NULL column.
		return new MySqlCommand(sql, connection).ExecuteScalar();
	}

	private T View<T>(string name) where T : Element => page.FindByName<T>(name);
	private void Tap(string name) => View<Button>(name).SendClicked();
	private bool Lit(string name) => ((SolidColorBrush)View<Button>(name).Background).Color == app.settings.ScoreFGColor;
	/// <summary>
	/// A button counts as lit when its solid background is the highlight colour. Buttons are listed
	/// in this fixed order, so expected strings must follow it.
	/// </summary>
	private string LitButtons() =>
		string.Join(" ", "P1 P2 P3 P4 P5 P6 P7 P8 J1 J2 J3 J4 J5 J6 RA R1 R2 R3 R4".Split(' ').Where(Lit));

	private static bool Reconnected() => Output.ToString().Contains("Reconnected to competition database");

	private static async Task Until(Func<bool> done)
	{
		// Polls every 50 ms for about ten seconds; the final assert fails the test if the
		// condition never held.
		for (int i = 0; i < 200 && !done(); i++)
			await Task.Delay(50);
		Assert.True(done());
	}

	[Fact]
	public void OpeningShowsTheStoredSettings()
	{
		Store("db.local", "comp");
		Start();
		Assert.Equal("db.local", View<Entry>("eDBServer").Text);
		Assert.Equal("comp", View<Entry>("eDBName").Text);
		Assert.Equal(User, View<Entry>("eDBUser").Text);
		Assert.Equal("10.1.2.3", View<Entry>("eIPAddr").Text);
		Assert.Equal("100%", View<Label>("fFontScale").Text);
		Assert.Equal("P3 J2 R4", LitButtons());
	}

	[Fact]
	public void ChoosingMovesTheHighlightAndStoresNothing()
	{
		Store("", "");
		Start();
		Tap("P8");
		Tap("J6");
		Tap("RA");
		Assert.Equal("P8 J6 RA", LitButtons());
		var stored = new Settings();
		stored.LoadSettings();
		// The file still holds what Store wrote and app.settings is unchanged: choosing only moves
		// the highlight.
		Assert.Equal((3, 2, 4), (stored.Panel, stored.JudgeNumber, stored.PassNumber));
		Assert.Equal(3, app.settings.Panel);
	}

	[Fact]
	public void TextSizeStepsByFiveWithin25And200AndFontsFollow()
	{
		Store("", "");
		Start();
		Tap("bIncSize");
		Assert.Equal("105%", View<Label>("fFontScale").Text);
		Assert.Equal(42 * 1.05, View<Button>("P1").FontSize, 9);
		Assert.Equal(20 * 1.05, View<Label>("lDBServer").FontSize, 9);

		// At the limits the buttons leave the scale where it is: 200 stays 200 and 25 stays 25.
		app.settings.TextScale = 200;
		Tap("bIncSize");
		Assert.Equal("200%", View<Label>("fFontScale").Text);
		app.settings.TextScale = 25;
		Tap("bDecSize");
		Assert.Equal("25%", View<Label>("fFontScale").Text);
		// Font sizes are base size times scale over 100, so a base of 32 at 25% gives 8.
		Assert.Equal(32 * 0.25, View<Button>("btnSaveSettings").FontSize, 9);
	}

	[Fact]
	public async Task SaveStoresTheEntriesAndChoicesAndReconnects()
	{
		Store("", "");
		Start();
		View<Entry>("eDBServer").Text = Server;
		View<Entry>("eDBName").Text = Database;
		View<Entry>("eIPAddr").Text = "10.9.8.7";
		Tap("P5");
		Tap("J1");
		Tap("R2");
		Tap("bIncSize");
		Tap("btnSaveSettings");
		Assert.Contains("The new settings have been saved", Output.ToString());
		// Saving starts a reconnect that finishes later; the Connected status comes from reading
		// the competition row.
		await Until(Reconnected);
		Assert.Equal("Connected", app.data.scores.ScoreStatus);

		Start();
		Assert.Equal(Database, View<Entry>("eDBName").Text);
		Assert.Equal("10.9.8.7", View<Entry>("eIPAddr").Text);
		Assert.Equal("105%", View<Label>("fFontScale").Text);
		Assert.Equal("P5 J1 R2", LitButtons());
	}

	[Fact]
	public void ResetDropsUnsavedChoicesAndTextScale()
	{
		Store("", "");
		Start();
		Tap("P7");
		Tap("R1");
		Tap("bDecSize");
		View<Entry>("eDBName").Text = "other";
		Tap("btnResetSettings");
		Assert.Equal("P3 J2 R4", LitButtons());
		Assert.Equal(100, app.settings.TextScale);
		Assert.Equal("100%", View<Label>("fFontScale").Text);
		Assert.Equal("", View<Entry>("eDBName").Text);
	}

	[Fact]
	public async Task ReconnectReadsTheCompetitionAndJoinsThePanel()
	{
		Store(Server, Database);
		// The settings point at the test database, so reconnecting reads the competition and
		// records the stored address for panel 3, judge 2.
		Start().ReconnectComp(false);
		await Until(Reconnected);
		var scores = app.data.scores;
		Assert.Equal(("Regional Cup", "City Hall", "2026-12-12"), (scores.Competition, scores.Venue, scores.TheDate));
		Assert.Equal((true, false, true, false, 7), (scores.HasConcurrent, scores.HasNumSkills, scores.HasLabels, scores.DMTFrom7, scores.DMTOneSkill));
		Assert.Equal("10.1.2.3", Sql("SELECT ip_addr FROM panels WHERE panel = 3 AND judge = 2"));
	}

	[Theory]
	[InlineData("", "")]
	[InlineData("127.0.0.1", "gjudge_no_such_database")]
	public async Task ReconnectResetsTheCompetitionWhenNothingIsSetOrTheDatabaseFails(string server, string database)
	{
		Store(server, database);
		Start();
		app.data.scores.Competition = "Old";
		app.data.scores.Tariffs[0] = 3;
		page.ReconnectComp(false);
		await Until(() => sent.Contains("Settings Changed"));
		Assert.Equal("", app.data.scores.Competition);
		Assert.Equal("NoConnection", app.data.scores.ScoreStatus);
		Assert.False(app.data.scores.AnyScoresEntered());
		// An SQL error is expected only when a database name was given but the database cannot be
		// opened.
		Assert.Equal(database == "", app.data.LastSQLError == "");
	}

	[Fact]
	public async Task ReconnectFailsWithAnInfoMessageWhenNoCompetitionIsHeld()
	{
		Sql("DELETE FROM competition");
		Store(Server, Database);
		Start().ReconnectComp(false);
		await Until(() => sent.Contains("Settings Changed"));
		Assert.Equal("", app.data.LastSQLError);
		// A missing row raises no exception: there is no SQL error, and the info message names the
		// database.
		Assert.Contains(Database, app.data.LastInfoMessage);
	}

	[Fact]
	public async Task APassSetByTheCompetitionIsTakenUpStoredClearedAndShown()
	{
		Store(Server, Database);
		// The last value sets pass 1 for panel 3, judge 2, as the competition would.
		Sql("INSERT INTO panels VALUES (3, 2, '10.1.2.3', NOW(), 1)");
		Start().ReconnectComp(false);
		await Until(Reconnected);
		Assert.Equal("P3 J2 R1", LitButtons());
		var stored = new Settings();
		stored.LoadSettings();
		Assert.Equal(1, stored.PassNumber);
		// Once the pass is taken up it is cleared in the database, so a later reconnect finds NULL
		// and keeps the judge's choice.
		Assert.Equal(DBNull.Value, Sql("SELECT pass_number FROM panels WHERE panel = 3 AND judge = 2"));
	}

	[Fact]
	public void AnUpdateRedrawsThePageUnlessSettingsAreBusyUpdating()
	{
		Store("", "");
		Start();
		app.settings.PassNumber = 3;
		app.settings.BusyUpdating = true;
		// Send runs its handlers synchronously. While BusyUpdating is set the page skips its
		// redraw, so R4 stays lit.
		WeakReferenceMessenger.Default.Send(new UpdateSettingsMessage());
		Assert.True(Lit("R4"));
		app.settings.BusyUpdating = false;
		WeakReferenceMessenger.Default.Send(new UpdateSettingsMessage());
		Assert.True(Lit("R3"));
	}
}
