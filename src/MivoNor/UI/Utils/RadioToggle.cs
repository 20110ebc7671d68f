/*
 * Makes toggles under the same parent act as a radio group: turning one on turns the rest off, and
 * turning off the only one that is on is reverted.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using UnityEngine;

namespace MivoNor.UI.Utils {
    public class RadioToggle : Toggle
    {
        protected override void Start() {
            base.Start();
            // A toggle whose group has none on turns itself on here; its listener is added
            // afterwards, so this change does not run OnValueChanged.
            bool anyTogglesOn = GetAllTogglesInGroup().Any(t => t.isOn);
            if(!anyTogglesOn) {
                this.isOn = true;
            }

            onValueChanged.AddListener(OnValueChanged);
        }

        private RadioToggle[] GetAllTogglesInGroup() {
            // The group is every RadioToggle below the parent, including this one and any in
            // nested children.
            return transform.parent.GetComponentsInChildren<RadioToggle>();
        }

        private IEnumerable<RadioToggle> GetOtherToggles() {
            return GetAllTogglesInGroup().Where(t => t != this);
        }

        private void OnValueChanged(bool val) {
            IEnumerable<RadioToggle> otherToggles = GetOtherToggles();

            if(!val) {
                // Disallow deselection. There must be at least one toggle in the group
                // with the value of "true"
                bool anyTogglesOn = otherToggles.Any(t => t.isOn);
                if(!anyTogglesOn) {
                    this.isOn = true;
                    return;
                }
            }

            foreach(RadioToggle t in otherToggles) {
                t.isOn = false;
            }
        }
    }
}
