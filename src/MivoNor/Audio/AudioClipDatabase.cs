/*
 * Asset holding an editable list of entries; AddItem appends a default entry, and RemoveItem
 * deletes by position and throws for an out-of-range index.
 */
using System.Collections.Generic;

using UnityEngine;

namespace MivoNor.Audio
{
    public class AudioClipDatabase : ScriptableObject
    {
        public List<AudioClipDatabaseItem> items = new List<AudioClipDatabaseItem>(1);

        protected void AddItem()
        {
            items.Add(new AudioClipDatabaseItem());
        }

        protected void RemoveItem(int index)
        {
            items.RemoveAt(index);
        }
    }
}
