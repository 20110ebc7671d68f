/*
 * Serializable pair of a component and an event name, checked by IsValid.
 */
using UnityEngine;

namespace MivoNor.Audio
{
    [System.Serializable]
    public class EventWrapper
    {
        public Component owner;
        public string eventName;
        
        /// <summary>
        /// Leaves both fields null, so IsValid is false until they are set.
        /// </summary>
        public EventWrapper() { }

        public EventWrapper(Component _owner, string _eventName)
        {
            owner = _owner;
            eventName = _eventName;
        }

        public bool IsValid
        {
            get 
            {
                return owner != null && !string.IsNullOrEmpty(eventName); 
            }
        }
    }
}
