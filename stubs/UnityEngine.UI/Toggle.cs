// Stand-in for Unity's UnityEngine.UI.Toggle: an on/off selectable whose onValueChanged fires when isOn changes.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI {
	public class Toggle : Selectable {
		[Serializable]
		public class ToggleEvent : UnityEvent<bool> { }

		[SerializeField] bool m_IsOn;
		public ToggleEvent onValueChanged = new ToggleEvent();

		public bool isOn {
			get { return m_IsOn; }
			set {
				if (m_IsOn == value) return;
				m_IsOn = value;
				onValueChanged.Invoke(m_IsOn);
			}
		}
	}
}
