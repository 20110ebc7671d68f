// Stand-in for Mono.Data.Sqlite: a thin layer over Microsoft.Data.Sqlite, which does the work.
// Like Mono's, one connection may be shared by threads: every use of the underlying connection is serialised, and an open
// transaction holds it for its thread.
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using Ms = Microsoft.Data.Sqlite;

namespace Mono.Data.Sqlite {
	public class SqliteConnection : IDisposable {
		internal readonly Ms.SqliteConnection Inner;
		internal readonly object Gate = new object();
		internal SqliteTransaction Current;

		public SqliteConnection(string connectionString) {
			Inner = new Ms.SqliteConnection(Translate(connectionString));
		}

		// Mono's "URI=file:<path>" becomes Microsoft's "Data Source=<path>"; other parts pass on.
		static string Translate(string connectionString) {
			var parts = new List<string>();
			foreach (string part in connectionString.Split(';')) {
				string p = part.Trim();
				if (p.Length == 0) continue;
				if (p.StartsWith("URI=", StringComparison.OrdinalIgnoreCase)) {
					string path = p.Substring(4);
					if (path.StartsWith("file:", StringComparison.OrdinalIgnoreCase)) path = path.Substring(5);
					parts.Add("Data Source=" + path);
				}
				else parts.Add(p);
			}
			return string.Join(";", parts);
		}

		public ConnectionState State {
			get { lock (Gate) return Inner.State; }
		}

		public void Open() {
			lock (Gate) Inner.Open();
		}

		public SqliteTransaction BeginTransaction() {
			Monitor.Enter(Gate);
			try {
				return Current = new SqliteTransaction(this, Inner.BeginTransaction());
			}
			catch {
				Monitor.Exit(Gate);
				throw;
			}
		}

		public SqliteCommand CreateCommand() {
			return new SqliteCommand(null, this);
		}

		public void Dispose() {
			lock (Gate) Inner.Dispose();
		}
	}

	public class SqliteTransaction : IDisposable {
		readonly SqliteConnection connection;
		internal Ms.SqliteTransaction Inner;

		internal SqliteTransaction(SqliteConnection connection, Ms.SqliteTransaction inner) {
			this.connection = connection;
			Inner = inner;
		}

		public void Commit() {
			End(t => t.Commit());
		}

		public void Dispose() {
			End(t => t.Dispose());
		}

		// The first of Commit or Dispose ends the transaction and frees the connection for other threads.
		void End(Action<Ms.SqliteTransaction> action) {
			if (Inner == null) return;
			var t = Inner;
			Inner = null;
			connection.Current = null;
			try {
				action(t);
				t.Dispose();
			}
			finally {
				Monitor.Exit(connection.Gate);
			}
		}
	}

	public class SqliteParameterCollection {
		internal readonly List<KeyValuePair<string, object>> Items = new List<KeyValuePair<string, object>>();

		/// <summary>
		/// Returns nothing in this stub; Mono's AddWithValue returns the SqliteParameter it adds.
		/// </summary>
		public void AddWithValue(string parameterName, object value) {
			Items.Add(new KeyValuePair<string, object>(parameterName, value));
		}

		public void Clear() {
			Items.Clear();
		}
	}

	public class SqliteCommand : IDisposable {
		readonly SqliteConnection connection;

		public string CommandText { get; set; }
		public SqliteTransaction Transaction { get; set; }
		public SqliteParameterCollection Parameters { get; } = new SqliteParameterCollection();

		public SqliteCommand(string commandText, SqliteConnection connection) {
			CommandText = commandText;
			this.connection = connection;
		}

		Ms.SqliteCommand Build() {
			var cmd = connection.Inner.CreateCommand();
			cmd.CommandText = CommandText;
			cmd.Transaction = (Transaction ?? connection.Current)?.Inner;
			foreach (var p in Parameters.Items) cmd.Parameters.AddWithValue(p.Key, p.Value ?? DBNull.Value);
			return cmd;
		}

		public int ExecuteNonQuery() {
			lock (connection.Gate) {
				using (var cmd = Build()) return cmd.ExecuteNonQuery();
			}
		}

		public SqliteDataReader ExecuteReader() {
			lock (connection.Gate) {
				var cmd = Build();
				try {
					return new SqliteDataReader(connection, cmd, cmd.ExecuteReader());
				}
				catch {
					cmd.Dispose();
					throw;
				}
			}
		}

		/// <summary>
		/// Empty in this stub, unlike Mono's, which frees the command; here each execution builds
		/// its own Microsoft command and disposes it itself or through the reader.
		/// </summary>
		public void Dispose() {
		}
	}

	public class SqliteDataReader : IDisposable {
		readonly SqliteConnection connection;
		Ms.SqliteCommand command;
		Ms.SqliteDataReader reader;

		internal SqliteDataReader(SqliteConnection connection, Ms.SqliteCommand command, Ms.SqliteDataReader reader) {
			this.connection = connection;
			this.command = command;
			this.reader = reader;
		}

		T Locked<T>(Func<Ms.SqliteDataReader, T> f) {
			lock (connection.Gate) return f(reader);
		}

		public bool Read() => Locked(r => r.Read());
		public int GetInt32(int i) => Locked(r => r.GetInt32(i));
		public long GetInt64(int i) => Locked(r => r.GetInt64(i));
		public string GetString(int i) => Locked(r => r.GetString(i));
		public object GetValue(int i) => Locked(r => r.GetValue(i));

		public void Close() {
			if (reader == null) return;
			lock (connection.Gate) {
				reader.Dispose();
				command.Dispose();
			}
			reader = null;
			command = null;
		}

		public void Dispose() {
			Close();
		}
	}
}
