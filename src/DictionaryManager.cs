using System;
using System.Globalization;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Mono.Data.Sqlite;

using Plurally;
using Porter2Stemmer;
using MivoNor.Utils;

/// <summary>
/// Manages input/output from SQLite database of words and definitions.
/// </summary>
public class DictionaryManager : MonoSingleton<DictionaryManager>
{
    // MEMBERS

    private const int                   loadRowsPerUpdate = 150000;    // Prevents hanging while loading huge dictionaries
    #pragma warning disable 0414, 0649
    [Header("Settings")]
    [SerializeField] private string     dictionaryFileName = "dwdictionary.db";
    [Header("Debugging")]
    [SerializeField] private bool       isDebugging = true; 
    #pragma warning restore 0414, 0649

    private SqliteConnection            connection;                     // Connection to database
    private readonly object             connectionLock = new object();  // Held by each use of the connection, which the word-count thread shares
    private Pluralizer                  pluralizer;                     // Used for finding stems and base forms of words
    private EnglishPorter2Stemmer       stemmer;                        // Used for finding stems and base forms of words
    private long                        totalWords;                     // Size of the dictionary


    // PROPERTIES

    /// <summary>
    /// Returns true if debugging is on.
    /// </summary>
    private bool IsDebugging
    {
        get
        {
            return this.isDebugging;
        }
    }

    /// <summary>
    /// Returns true when database connection is open.
    /// </summary>
    public bool IsReady
    {
        get
        {
            return (this.connection != null);
        }
    }

    // METHODS

	/// <summary>
    /// Sets up the dictionary and necessary references.
    /// </summary>
	protected override void Init() 
    {
        this.pluralizer = new Pluralizer(new CultureInfo("en-US"));
        this.stemmer = new EnglishPorter2Stemmer();

        this.StartCoroutine(this.CR_CreateConnection());
	}

    /// <summary>
    /// Loads all words in the dictionary into a trie data structure. Use wisely.
    /// </summary>
    public void CreateTrie(Action<Trie> onComplete)
    {
        this.StartCoroutine(this.CR_CreateTrie(onComplete));
    }

    /// <summary>
    /// Coroutine for CreateTrie.
    /// </summary>
    private IEnumerator CR_CreateTrie(Action<Trie> onComplete)
    {
        // Wait until the database is open
        yield return new WaitWhile(() => (this.connection == null));
        // The null wait must come first, because reading State on a null connection would throw
        // before the coroutine that opens it has run.
        yield return new WaitUntil(() => (this.connection.State == System.Data.ConnectionState.Open));

        yield return new WaitForSeconds(0.1f);

        Trie dictionary = new Trie();
        List<string> allwords = new List<string>();

        string selectCommand = "SELECT word FROM words;";

        using (var command = new SqliteCommand(selectCommand, this.connection))
        {
            using (var reader = command.ExecuteReader())
            {
                int updateCount = 0;

                while (reader.Read())
                {
                    allwords.Add(reader.GetString(0));

                    updateCount++;

                    // The coroutine yields once every 150001 rows read, so a dictionary of 450,000
                    // words takes about three frames to read instead of one long frame.
                    if (updateCount > DictionaryManager.loadRowsPerUpdate)
                    {
                        updateCount = 0;
                        // The reader and command stay open across this yield, so no other query
                        // should reuse the shared connection while the load is in progress.
                        yield return new WaitForEndOfFrame();
                    }
                }
            }
        }

        // All words are collected before any are inserted, so the trie is built in one synchronous
        // step after the last yield.
        dictionary.InsertRange(allwords);

        this.Log("Trie load complete.");

        onComplete(dictionary);
    }

    /// <summary>
    /// Returns a dictionary of words by their IDs
    /// </summary>
    public Dictionary<int, string> GetWordsByIDs(List<int> ids)
    {
        // Returns empty when the connection is not open yet, so callers can't tell "not ready"
        // apart from "no IDs matched".
        if (this.connection == null) return new Dictionary<int, string>();

        // IDs are joined straight into the SQL text; they are ints, so the text is only digits,
        // minus signs and commas. An empty list gives "IN ()", which SQLite treats as matching
        // nothing.
        string whereClause = "where id IN (" + string.Join(",", ids.Select(id => id.ToString()).ToArray()) + ");";
        string selectCommand = "SELECT id, word FROM words " + whereClause;

        lock (this.connectionLock)
        using (var command = new SqliteCommand(selectCommand, this.connection))
        {
            using (var reader = command.ExecuteReader())
            {
                Dictionary<int, string> result = new Dictionary<int, string>();

                while (reader.Read())
                {
                    // Add throws on a duplicate key; id is expected to be unique in the words
                    // table.
                    result.Add(reader.GetInt32(0), reader.GetString(1));
                }

                return result;
            }
        }
    }

    /// <summary>
    /// Returns the database ID of a particular word.
    /// </summary>
    public int GetWordID(string word)
    {
        if (this.connection == null) return -1;

		string selectCommand = "SELECT id FROM words where word = @word;";

		lock (this.connectionLock)
		using (var command = new SqliteCommand(selectCommand, this.connection))
        {
            // Lower-cased here for an exact match, while GetDefinition matches with COLLATE NOCASE
            // instead.
            command.Parameters.AddWithValue("@word", word.ToLower());

            using (var reader = command.ExecuteReader())
            {
				int id = -1;

				// If several rows share the word, the last row read wins; -1 means not found or
				// not connected.
				while (reader.Read())
				{
                    id = reader.GetInt32(0);
				}

				return id;
			}
		}
	}

    /// <summary>
    /// Returns a list of definitions for a particular word.
    /// </summary>
    public List<DictionaryEntry> GetDefinition(string word, bool isRetry=false)
    {
        if (this.connection == null) return new List<DictionaryEntry>();

		string selectCommand = "SELECT w.word, d.type, d.definition FROM words w JOIN definitions d ON d.wordid = w.id WHERE word = @word COLLATE NOCASE;";
        
        lock (this.connectionLock)
        using (var command = new SqliteCommand(selectCommand, this.connection))
        {
            command.Parameters.AddWithValue("@word", word);

            using (var reader = command.ExecuteReader())
            {
                List<DictionaryEntry> definitions = new List<DictionaryEntry>();

                while (reader.Read())
                {
                    try
                    {
                        // A row that fails to parse is logged and skipped, so one bad row does not
                        // drop the word's other definitions.
                        definitions.Add(new DictionaryEntry()
                        {
                            word = reader.GetString(0),
                            type = Convert.ToString(reader.GetValue(1)),
                            definition = reader.GetString(2).Replace("\n  ", string.Empty),
                        });
                    }
                    catch (Exception e) 
                    {
                        Debug.LogError(string.Format("Unable to parse definition of row: {0} || Message: {1}", reader.GetString(0), e.Message));
                    }
                }

                // Only one retry is made, using the singular or stemmed form. isRetry stops
                // recursion when the base form also has no definitions, and that second call
                // returns an empty list.
                if (definitions.Count == 0 && !isRetry)
                {
                    return this.GetDefinition(this.TryFindBaseForm(word), true);
                }
                else
                {
                    // Inefficient but whatever, probably doesn't have many definitions
                    definitions.Sort((x, y) => x.type.CompareTo(y.type));

                    return definitions;
                }
            }
        }
    }

    /// <summary>
    /// Returns TRUE if a word is in the dictionary and valid.
    /// </summary>
    public bool IsWordValid(string word)
    {
        // Validity is "has at least one definition", so a word whose base form has definitions
        // also counts as valid. For example, a plural is accepted through its singular even when
        // only the singular is stored.
        return (this.GetDefinition(word).Count != 0);
    }

    /// <summary>
    /// Returns the singular form of a word, if applicable.
    /// </summary>
    public string GetSingularForm(string word)
    {
        if (this.pluralizer.IsPlural(word))
        {
            return this.pluralizer.Singularize(word);
        }
        else 
        {
            return word;
        }
    }

    /// <summary>
    /// Returns a base form of a word, if applicable.
    /// </summary>
    public string TryFindBaseForm(string word)
    {
        // Plural handling takes priority; the Porter2 stem is used only for words the pluralizer
        // does not treat as plural.
        if (this.pluralizer.IsPlural(word)) 
        {
            return this.pluralizer.Singularize(word);
        }
        else 
        {
            // A stem need not be a real word, so the retry lookup in GetDefinition may still find
            // nothing.
            return this.stemmer.Stem(word).Value;
        }
    }

    /// <summary>
    /// Add word counts to the database, updating the counter and storing used words.
    /// Note that the way the database is set up, it does not support concurrent
    /// connections. This is why the system uses a single shared SqliteConnection,
    /// which each query and the worker's transaction hold connectionLock to use.
    /// This operation is done in a different thread to prevent freezing on the UI.
    /// However, opening its own connection to the database would fail, due to the 
    /// issue with concurrent connections.
    /// </summary>
    public void AddWordCounts(List<string> wordsSpelled)
    {
        // Returns silently if the database is not open yet, so those spelled words are never
        // counted.
        if (this.connection == null) return;
        
        this.StartCoroutine(this.CR_AddWordCounts(wordsSpelled));
    }

    private IEnumerator CR_AddWordCounts(List<string> wordsSpelled)
    {
        var thread = new System.Threading.Thread(() =>
        {
            Thread_AddWordCounts(wordsSpelled);
        });

        thread.Start();

        // Polled once per frame, so the leaderboard total below is read only after the worker
        // thread has committed.
        while (thread.IsAlive) 
        {
            yield return null;
        }

        // Runs on the main thread after the worker ends, so it does not overlap the transaction on
        // the shared connection.
        PlayfabManager.Instance.SetTotalWordsLeaderboard((int)this.GetTotalWordsSpelled());
    }

    private void Thread_AddWordCounts(List<string> wordsSpelled)
    {
        // One transaction for the whole batch means a single commit instead of one per word. If
        // any update throws, Commit is skipped and disposing the transaction rolls back every
        // count in the batch.
        lock (this.connectionLock)
        using (var trans = this.connection.BeginTransaction())
        {
            using (var cmd = this.connection.CreateCommand())
            {
                for (int j = 0; j < wordsSpelled.Count; j++)
                {
                    cmd.Transaction = trans;
                    cmd.CommandText = "UPDATE words SET count = count + 1 WHERE word = @word;";
                    cmd.Parameters.Clear();
                    // Normalized to lower case and trimmed to match how words are stored; a word
                    // not in the table updates zero rows without error.
                    cmd.Parameters.AddWithValue("@word", wordsSpelled[j].ToLower().Trim());
                    cmd.ExecuteNonQuery();
                }
            }

            trans.Commit();
        }
    }

    /// <summary>
    /// Get the total number of words spelled in the dictionary.
    /// </summary>
    public long GetTotalWordsSpelled()
    {
        if (this.connection == null) return 0;

        long total = 0; 

        string countCommand = "SELECT sum(count) from words;";
        lock (this.connectionLock)
        using (var command = new SqliteCommand(countCommand, this.connection))
        {
            using (var reader = command.ExecuteReader())
            {
                if (reader.Read())
                {
                    // sum() returns NULL on an empty table, and GetInt64 can fail on that.
                    total = reader.GetInt64(0);
                }
            }
        }

        return total;
    }

    /// <summary>
    /// Get the total number of unique words spelled in the dictionary.
    /// </summary>
    public long GetUniqueWordsSpelled()
    {
        if (this.connection == null) return 0;

        long total = 0; 

        string countCommand = "SELECT count(*) from words where count != 0;";
        lock (this.connectionLock)
        using (var command = new SqliteCommand(countCommand, this.connection))
        {
            using (var reader = command.ExecuteReader())
            {
                if (reader.Read())
                {
                    total = reader.GetInt64(0);
                }
            }
        }

        return total;
    }

    /// <summary>
    /// Clear word spell count data from the dictionary.
    /// </summary>
    public void ClearCountData()
    {
        string updateStatement = "UPDATE words SET count = 0;";
        // Unlike the other queries, this has no null-connection guard; the caller must wait until
        // IsReady is true, as CR_FirstLoad does.
        lock (this.connectionLock)
        using (var cmd = new SqliteCommand(updateStatement, this.connection))
        {
            cmd.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// Get the total number of words in the dictionary.
    /// </summary>
    public long GetTotalWords()
    {
        // The count is cached once it is positive; an empty table (0) is re-queried on every call.
        if (this.totalWords > 0) return this.totalWords;
        if (this.connection == null) return 0;

        string countCommand = "SELECT count(*) from words;";
        lock (this.connectionLock)
        using (var command = new SqliteCommand(countCommand, this.connection))
        {
            using (var reader = command.ExecuteReader())
            {
                if (reader.Read())
                {
                    this.totalWords = reader.GetInt64(0);
                }
            }
        }

        return this.totalWords;
    }

    /// <summary>
    /// Creates the SQLite connection used to fetch words and definitions.
    /// Sets the local SqliteConnection instance.
    /// </summary>
    private IEnumerator CR_CreateConnection()
    {
        yield return new WaitForSeconds(0.1f);

        string dbPath = string.Empty;

        if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.LinuxEditor)
        {
            // The editor reads the bundled file in place, so count updates there go to the project
            // asset itself.
            dbPath = string.Format("Assets/StreamingAssets/{0}", this.dictionaryFileName);
        }
        else
        {
            string filepath = string.Format("{0}/{1}", Application.persistentDataPath, this.dictionaryFileName);

            // The database is copied to persistent storage only once, on first run, because the
            // count column is written at runtime and the bundled copy must not be used for that.
            // Later runs keep the saved counts.
            if (!System.IO.File.Exists(filepath))
            {
                this.Log("No database found in persistent path. Copying from StreamingAssets.");

                if (Application.platform == RuntimePlatform.Android)
                {
                    // On Android, StreamingAssets sit inside the compressed APK, so they must be
                    // read through WWW rather than System.IO.
                    WWW loadDb = new WWW("jar:file://" +  Application.dataPath + "!/assets/" + this.dictionaryFileName);

                    while (!loadDb.isDone) {
                        yield return null;
                    }

                    System.IO.File.WriteAllBytes(filepath, loadDb.bytes);
                }
                else if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    string loadDb = Application.dataPath + "/Raw/" + this.dictionaryFileName;

                    System.IO.File.Copy(loadDb, filepath);
                }
                else if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.LinuxPlayer)
                {
                    string loadDb = Application.dataPath + "/StreamingAssets/" + this.dictionaryFileName; 
                    
                    System.IO.File.Copy(loadDb, filepath);
                }
                else if (Application.platform == RuntimePlatform.OSXPlayer)
                {
                    string loadDb = Application.dataPath + "/Resources/Data/StreamingAssets/" + this.dictionaryFileName;

                    System.IO.File.Copy(loadDb, filepath);
                }

                // On platforms not listed above nothing is copied, and the connection opens a file
                // path that has no database yet.
                this.Log("Database setup complete.");
            }

            dbPath = filepath;
        }

        this.Log("Using database path: " + dbPath);

        // The connection stays null, and IsReady stays false, until this point, so waiters do not
        // see a half-initialised database.
        yield return null;

        // Open Connection
        string connString = "URI=file:" + dbPath;

        this.connection = new SqliteConnection(connString);
        this.connection.Open();

        // Optimize performance
        using (var command = new SqliteCommand("PRAGMA temp_store = MEMORY;", this.connection))
        {
            command.ExecuteNonQuery();
        }

        yield return null;
    }

    //============================================================
    // HELPERS
    //============================================================

    /// <summary>
    /// Logs to the console if debugging is set to true.
    /// </summary>
    private void Log(string message)
    {
        if (this.IsDebugging)
        {
            Debug.Log(message);
        }
    }
}

/// <summary>
/// Object class storing a single dictionary entry. A word can have multiple entries
/// because it may have different definitions depending on context.
/// </summary>
public class DictionaryEntry
{
    public string word;
    public string type;
    public string definition;
}
