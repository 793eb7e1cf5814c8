// Plain stand-in for the game's score server, whose PHP pages can't be had: the same six pages, over SQLite in memory,
// with the store links and language strings of data.sql beside it. Start: ScoreServer --urls http://127.0.0.1:PORT
using System;
using System.IO;
using System.Text;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.Logging;

public static class ScoreServer
{
	public static void Main(string[] args) => Build(args).Run();

	public static WebApplication Build(string[] args)
	{
		var builder = WebApplication.CreateBuilder(args);
		builder.Logging.ClearProviders();
		var app = builder.Build();
		var db = new SqliteConnection("Data Source=:memory:");
		db.Open();
		Query(db, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.sql")), row => string.Empty);

		app.MapPost("/UpdateData.php", (HttpRequest r) => Query(db, $"CREATE TABLE IF NOT EXISTS {Table(r)} (IDDevice TEXT PRIMARY KEY, Name TEXT, HighestScore REAL); "
			+ $"INSERT OR REPLACE INTO {Table(r)} VALUES ($0, $1, $2); SELECT 'Done'", row => row.GetString(0), Field(r, "IDDevice"), Field(r, "Name"), Field(r, "HighestScore")));
		app.MapPost("/SelectTop.php", (HttpRequest r) => Query(db, $"SELECT * FROM {Table(r)} ORDER BY HighestScore DESC LIMIT $0", row => FormattableString.Invariant($"{row["Name"]}={row["HighestScore"]}\n"), Field(r, "limit")));
		app.MapPost("/SelectRank.php", (HttpRequest r) => Query(db, $"SELECT (SELECT COUNT(*) FROM {Table(r)} WHERE HighestScore > me.HighestScore) + 1 FROM {Table(r)} me WHERE IDDevice = $0",
			row => row.GetString(0), Field(r, "IDDevice")));
		app.MapPost("/GetLink.php", (HttpRequest r) => Query(db, "SELECT Url FROM Link WHERE Platform = $0 AND Game = $1", row => row.GetString(0), Field(r, "PLATFORM"), Field(r, "nameGame")));
		app.MapPost("/GetLanguage.php", (HttpRequest r) => Query(db, "SELECT Label, Text FROM Language WHERE IDKEY = $0", row => $"{row.GetString(0)}={row.GetString(1)}~", Field(r, "IDKEY")));
		app.MapGet("/GetListLanguage.php", () => Query(db, "SELECT DISTINCT IDKEY FROM Language", row => row.GetString(0) + "~"));
		return app;
	}

	static string Field(HttpRequest request, string name) => request.Form[name];

	static string Table(HttpRequest request) => "\"" + Field(request, "table").Replace("\"", "\"\"") + "\"";

	// The rows, each as the page writes it, or "null" where there is no row or the SQL fails.
	static string Query(SqliteConnection db, string sql, Func<SqliteDataReader, string> write, params string[] values)
	{
		lock (db)
		{
			try
			{
				var command = db.CreateCommand();
				command.CommandText = sql;
				for (int i = 0; i < values.Length; i++)
					command.Parameters.AddWithValue("$" + i, values[i]);
				var text = new StringBuilder();
				using var reader = command.ExecuteReader();
				while (reader.Read())
					text.Append(write(reader));
				return text.Length > 0 ? text.ToString() : "null";
			}
			catch (SqliteException)
			{
				return "null";
			}
		}
	}
}
