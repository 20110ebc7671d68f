/*
 * After every LateUpdate, calls InputField's non-public AssignPositioningIfNeeded through
 * reflection. The method is looked up once in Start, and the call is skipped if it isn't found.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace MivoNor.UI.Utils {
    public class StretchyInputField : InputField {
        private MethodInfo assignPositioningIfNeededFunc = null;
        protected override void Start () {
            base.Start();
            assignPositioningIfNeededFunc = typeof(InputField).GetMethod("AssignPositioningIfNeeded", BindingFlags.NonPublic | BindingFlags.Instance);
        }

        protected override void LateUpdate () {
            base.LateUpdate();
            assignPositioningIfNeededFunc?.Invoke(this, new object[]{});
        }
    }
}
