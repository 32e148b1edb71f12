using CommunityToolkit.Mvvm.Messaging;
using MySqlConnector;

namespace G_Judge;

/// <summary>
/// The competition as the competition database (MariaDB, schema in db/schema.sql) holds it. The
/// connection is made from the settings' server, database and user; every call honours its token.
/// </summary>
public class Data(Settings settings)
{
	public Scores scores = new Scores();

	public string LastFriendlyError = "";
	public string LastSQLError = "";
	public string LastInfoMessage = "";

	private async Task<MySqlConnection> OpenAsync(CancellationToken token)
	{
		var builder = new MySqlConnectionStringBuilder
		{
			Server = settings.DBServer,
			Database = settings.DBName,
			UserID = settings.DBUser,
		};
		var connection = new MySqlConnection(builder.ConnectionString);
		await connection.OpenAsync(token);
		return connection;
	}

	private static MySqlCommand Command(MySqlConnection connection, string sql, params (string, object)[] values)
	{
		var command = new MySqlCommand(sql, connection);
		foreach (var (name, value) in values)
			command.Parameters.AddWithValue(name, value);
		return command;
	}

	private bool Failed(string friendlyError, Exception ex)
	{
		LastFriendlyError = friendlyError;
		LastSQLError = ex.Message;
		LastInfoMessage = "";
		return false;
	}

	public void ResetCompetition()
	{
		scores.Competition = "";
		scores.Venue = "";
		scores.TheDate = "";
		scores.ScoreStatus = "NoConnection";
		scores.ClearEntrant();
	}

	/// <summary>Reads the competition's name, venue and date; false when it can't be read.</summary>
	public async Task<bool> GetCompInfoAsync(CancellationToken token)
	{
		try
		{
			using var connection = await OpenAsync(token);
			using var reader = await Command(connection,
				"SELECT name, venue, comp_date FROM competition LIMIT 1").ExecuteReaderAsync(token);
			if (!await reader.ReadAsync(token))
			{
				LastFriendlyError = "No competition";
				LastSQLError = "";
				LastInfoMessage = $"Database {settings.DBName} holds no competition.";
				return false;
			}
			scores.Competition = reader.GetString(0);
			scores.Venue = reader.GetString(1);
			scores.TheDate = reader.GetDateTime(2).ToString("yyyy-MM-dd");
			scores.ScoreStatus = "Connected";
			return true;
		}
		catch (Exception ex)
		{
			return Failed("Cannot read the competition database", ex);
		}
	}

	/// <summary>Records that this panel and judge joined from the given address now.</summary>
	public async Task<bool> SetPanelJoinedAsync(string ipAddr, CancellationToken token)
	{
		try
		{
			using var connection = await OpenAsync(token);
			await Command(connection,
				"INSERT INTO panels (panel, judge, ip_addr, joined) VALUES (@panel, @judge, @ip, NOW()) " +
				"ON DUPLICATE KEY UPDATE ip_addr = @ip, joined = NOW()",
				("@panel", settings.Panel), ("@judge", settings.JudgeNumber), ("@ip", ipAddr)).ExecuteNonQueryAsync(token);
			return true;
		}
		catch (Exception ex)
		{
			return Failed("Cannot join the panel", ex);
		}
	}

	/// <summary>
	/// Reads the competition's flags. A pass number that the competition set for this panel and judge
	/// goes into the settings, which are saved with BusyUpdating set; it is then cleared in the
	/// database and an open settings page is asked to redraw.
	/// </summary>
	public async Task<bool> GetCompSettingsAsync(CancellationToken token)
	{
		try
		{
			using var connection = await OpenAsync(token);
			using (var reader = await Command(connection,
				"SELECT has_concurrent, has_num_skills, has_labels, dmt_from7, dmt_one_skill FROM competition LIMIT 1")
				.ExecuteReaderAsync(token))
			{
				if (await reader.ReadAsync(token))
				{
					scores.HasConcurrent = reader.GetBoolean(0);
					scores.HasNumSkills = reader.GetBoolean(1);
					scores.HasLabels = reader.GetBoolean(2);
					scores.DMTFrom7 = reader.GetBoolean(3);
					scores.DMTOneSkill = reader.GetInt32(4);
				}
			}
			var panel = ("@panel", (object)settings.Panel);
			var judge = ("@judge", (object)settings.JudgeNumber);
			var pass = await Command(connection,
				"SELECT pass_number FROM panels WHERE panel = @panel AND judge = @judge", panel, judge)
				.ExecuteScalarAsync(token);
			if (pass is null or DBNull)
				return true;

			settings.BusyUpdating = true;
			try
			{
				settings.PassNumber = Convert.ToInt32(pass);
				settings.SaveSettings();
			}
			finally
			{
				settings.BusyUpdating = false;
			}
			await Command(connection,
				"UPDATE panels SET pass_number = NULL WHERE panel = @panel AND judge = @judge", panel, judge)
				.ExecuteNonQueryAsync(token);
			WeakReferenceMessenger.Default.Send(new UpdateSettingsMessage());
			return true;
		}
		catch (Exception ex)
		{
			return Failed("Cannot read the competition settings", ex);
		}
	}
}
