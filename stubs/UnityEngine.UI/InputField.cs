// Stand-in for Unity's UnityEngine.UI.InputField: editable text; a finished edit is announced by onEndEdit.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI {
	public class InputField : Selectable {
		[Serializable]
		public class SubmitEvent : UnityEvent<string> { }

		[SerializeField] string m_Text = "";
		[SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();

		public string text {
			get { return m_Text; }
			set { m_Text = value ?? ""; }
		}

		public SubmitEvent onEndEdit {
			get { return m_OnEndEdit; }
			set { m_OnEndEdit = value; }
		}

		// The edit ends: onEndEdit gets the text.
		public void DeactivateInputField() {
			m_OnEndEdit.Invoke(m_Text);
		}

		// Unity moves the caret and text here; nothing is laid out headless.
		protected virtual void LateUpdate() { }
	}
}
