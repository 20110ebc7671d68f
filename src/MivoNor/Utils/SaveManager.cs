using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace MivoNor.Utils
{
    /// <summary>
    /// Keeps the whole save as one JSON file, save.json in the persistent data folder:
    /// {UUID: {key: value}} for every saveable plus the metadata under "MetaData". The file is read
    /// the first time anything asks for it, so a saveable that wakes before this manager still finds
    /// its data.
    /// </summary>
    public class SaveManager : MonoSingleton<SaveManager>
    {
        public const string FileName = "save.json";
        public const string MetaDataKey = "MetaData";

        /// <summary>
        /// Raised after each Save with the JSON just written.
        /// </summary>
        public static event Action<string> OnSave;

        private static Dictionary<string, Dictionary<string, string>> data;
        private static MetaData metaData;
        private static readonly List<SaveableBehaviour> saveables = new List<SaveableBehaviour>();

        public bool IsLoadComplete { get; private set; }

        public MetaData MetaData
        {
            get
            {
                EnsureLoaded();
                return metaData;
            }
        }

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, FileName); } }

        protected override void Init()
        {
            EnsureLoaded();
            IsLoadComplete = true;
        }

        /// <summary>
        /// The next start of the game reads the file again and registers its saveables afresh, as a new
        /// run of the app does.
        /// </summary>
        protected void OnDestroy()
        {
            data = null;
            saveables.Clear();
        }

        /// <summary>
        /// Progress is kept when the app goes to the background or quits.
        /// </summary>
        protected void OnApplicationPause(bool paused)
        {
            if (paused) { Save(); }
        }

        protected void OnApplicationQuit()
        {
            Save();
        }

        /// <summary>
        /// Collects every live saveable's data, stamps the time, writes the file and raises OnSave.
        /// </summary>
        public void Save()
        {
            EnsureLoaded();
            foreach (SaveableBehaviour saveable in LiveSaveables())
            {
                Dictionary<string, string> saved = saveable.Save();
                if (saved != null)
                {
                    data[saveable.UUID] = new Dictionary<string, string>(saved);
                }
            }
            metaData.SaveTime = DateTime.Now;
            string json = WriteFile();
            if (OnSave != null) { OnSave(json); }
        }

        /// <summary>
        /// Forgets all saved data, in memory and on disk. Load afterwards gives every saveable null.
        /// </summary>
        public void ClearData()
        {
            EnsureLoaded();
            data = new Dictionary<string, Dictionary<string, string>>();
            metaData = new MetaData();
            if (File.Exists(FilePath)) { File.Delete(FilePath); }
        }

        /// <summary>
        /// Gives every live saveable its saved data, or null when there is none.
        /// </summary>
        public void Load()
        {
            EnsureLoaded();
            foreach (SaveableBehaviour saveable in LiveSaveables())
            {
                saveable.Load(GetSavedData(saveable.UUID));
            }
        }

        /// <summary>
        /// Takes a whole save (such as the cloud copy) as the current one, loads it at once and keeps
        /// it on disk.
        /// </summary>
        public void ReplaceSaveData(Dictionary<string, Dictionary<string, string>> saveData)
        {
            EnsureLoaded();
            metaData = new MetaData();
            metaData.SaveTime = metaData.ExtractDateTime(saveData);
            data = Copy(saveData);
            Load();
            WriteFile();
        }

        /// <summary>
        /// The data saved under uuid, as a copy, or null when there is none.
        /// </summary>
        internal static Dictionary<string, string> GetSavedData(string uuid)
        {
            EnsureLoaded();
            Dictionary<string, string> saved;
            return uuid != null && data.TryGetValue(uuid, out saved) && saved != null ? new Dictionary<string, string>(saved) : null;
        }

        /// <summary>
        /// A later object with the same UUID takes the place of the earlier one.
        /// </summary>
        internal static void Register(SaveableBehaviour saveable)
        {
            EnsureLoaded();
            saveables.RemoveAll(s => s == saveable || s.UUID == saveable.UUID);
            saveables.Add(saveable);
        }

        /// <summary>
        /// Reads the file the first time it is needed.
        /// </summary>
        private static void EnsureLoaded()
        {
            if (data != null) { return; }
            Dictionary<string, Dictionary<string, string>> read = null;
            if (File.Exists(FilePath))
            {
                read = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(FilePath));
            }
            metaData = new MetaData();
            metaData.SaveTime = metaData.ExtractDateTime(read);
            data = Copy(read);
        }

        /// <summary>
        /// A deep copy without the metadata entry.
        /// </summary>
        private static Dictionary<string, Dictionary<string, string>> Copy(Dictionary<string, Dictionary<string, string>> source)
        {
            var copy = new Dictionary<string, Dictionary<string, string>>();
            if (source == null) { return copy; }
            foreach (var entry in source)
            {
                if (entry.Key != MetaDataKey && entry.Value != null)
                {
                    copy[entry.Key] = new Dictionary<string, string>(entry.Value);
                }
            }
            return copy;
        }

        /// <summary>
        /// Saveables still alive; destroyed ones are dropped.
        /// </summary>
        private static List<SaveableBehaviour> LiveSaveables()
        {
            saveables.RemoveAll(s => s == null);
            return new List<SaveableBehaviour>(saveables);
        }

        private static string WriteFile()
        {
            var all = new Dictionary<string, Dictionary<string, string>>(data);
            all[MetaDataKey] = metaData.ToDictionary();
            string json = JsonConvert.SerializeObject(all);
            File.WriteAllText(FilePath, json);
            return json;
        }
    }
}
