// Replacement for the SqliteDatabase / DataTable / DataRow / SqliteException library, handing on to Microsoft.Data.Sqlite.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Data.Sqlite;
using UnityEngine;

public class SqliteException : Exception
{
	public SqliteException(string message) : base(message) { }
}

public class DataRow
{
	readonly Dictionary<string, object> m_values = new Dictionary<string, object>();

	public object this[string column] {
		get { return m_values[column]; }
		set { m_values[column] = value; }
	}
}

public class DataTable
{
	public List<string> Columns { get; } = new List<string>();
	public List<DataRow> Rows { get; } = new List<DataRow>();
}

public class SqliteDatabase
{
	readonly string m_path;

	// Opens name in persistentDataPath, copied there from streamingAssetsPath the first time.
	public SqliteDatabase(string name)
	{
		m_path = Path.Combine(Application.persistentDataPath, name);
		string source = Path.Combine(Application.streamingAssetsPath, name);
		if (!File.Exists(m_path) && File.Exists(source)) {
			Directory.CreateDirectory(Application.persistentDataPath);
			File.Copy(source, m_path);
		}
	}

	public DataTable ExecuteQuery(string query)
	{
		SqliteConnectionStringBuilder cs = new SqliteConnectionStringBuilder { DataSource = m_path, Mode = SqliteOpenMode.ReadWrite, Pooling = false };
		try {
			using (SqliteConnection connection = new SqliteConnection(cs.ToString())) {
				connection.Open();
				using (SqliteCommand command = connection.CreateCommand()) {
					command.CommandText = query;
					using (SqliteDataReader reader = command.ExecuteReader()) {
						DataTable table = new DataTable();
						for (int i = 0; i < reader.FieldCount; i++)
							table.Columns.Add(reader.GetName(i));
						while (reader.Read()) {
							DataRow row = new DataRow();
							for (int i = 0; i < reader.FieldCount; i++)
								row[table.Columns[i]] = reader.IsDBNull(i) ? null : reader.GetValue(i);
							table.Rows.Add(row);
						}
						return table;
					}
				}
			}
		} catch (Microsoft.Data.Sqlite.SqliteException e) {
			throw new SqliteException(e.Message);
		}
	}
}
