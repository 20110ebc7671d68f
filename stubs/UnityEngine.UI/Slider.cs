// Stand-in for Unity's UnityEngine.UI.Slider: a value kept within minValue..maxValue; onValueChanged fires when it changes.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI {
	/// <summary>
	/// Unlike Unity's Slider, this stub has no maxValue property and no wholeNumbers rounding.
	/// </summary>
	public class Slider : Selectable {
		[Serializable]
		public class SliderEvent : UnityEvent<float> { }

		[SerializeField] float m_MinValue = 0f;
		[SerializeField] float m_MaxValue = 1f;
		[SerializeField] float m_Value;
		[SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();

		public SliderEvent onValueChanged {
			get { return m_OnValueChanged; }
			set { m_OnValueChanged = value; }
		}

		public float minValue {
			get { return m_MinValue; }
			set { m_MinValue = value; Set(m_Value); }
		}

		public float value {
			get { return m_Value; }
			set { Set(value); }
		}

		void Set(float input) {
			float v = input < m_MinValue ? m_MinValue : input > m_MaxValue ? m_MaxValue : input;
			if (m_Value == v) return;
			m_Value = v;
			m_OnValueChanged.Invoke(v);
		}
	}
}
