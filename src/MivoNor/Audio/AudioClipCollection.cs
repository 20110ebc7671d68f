/*
 * Looks up AudioClipModule components by the name of the child object that holds them, using a
 * name-to-module dictionary rebuilt from the children whenever its size no longer matches the
 * child count. GetIds reads names straight from the children instead.
 */
using System.Collections.Generic;

using UnityEngine;

namespace MivoNor.Audio
{
    public class AudioClipCollection : MonoBehaviour
    {
        protected bool isInitialized;
        protected Dictionary<string, AudioClipModule> soundMap = new Dictionary<string, AudioClipModule>();

        #region Properties
        public bool IsReady
        {
            get
            {
                // Only counts are compared, so renaming or swapping a child without changing the
                // count does not trigger a rebuild.
                return transform.childCount > 0 && soundMap.Count == transform.childCount;
            }
        }
        #endregion

        #region Start
        protected void UpdateDictionary()
        {
            soundMap.Clear();
            foreach (Transform c in transform)
            {
                // Child names must be unique, since Dictionary.Add throws on a repeated key; a
                // child without the component is stored as null.
                soundMap.Add(c.name, c.GetComponent<AudioClipModule>());
            }
        }
        #endregion

        #region GetClip
        public AudioClipModule GetGlobalClipModule(string soundId)
        {
            if (!IsReady)
            {
                // With no children IsReady stays false, so every lookup rebuilds and then returns
                // null.
                UpdateDictionary();
            }

            if (soundMap.ContainsKey(soundId))
            {
                return soundMap[soundId];
            }

            return null;
        }
        #endregion

        #region GetIds
        public List<string> GetIds()
        {
            List<string> idList = new List<string>();

            foreach (Transform c in transform)
            {
                idList.Add(c.name);
            }

            return idList;
        }
        #endregion
    }
}
