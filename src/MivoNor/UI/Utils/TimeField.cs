/*
 * An InputField holding one part of a time, chosen by type, as an integer in CurrentNumber. Edits
 * are parsed and clamped by Validate when editing ends. Increment, Decrement and SetValue(int)
 * first wrap around the range, then write two-digit text that Validate checks. AmPm fields show
 * the localized AM or PM string.
 */
using MivoNor.Localization;
using MivoNor.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace MivoNor.UI.Utils {
    public class TimeField : InputField {

        public enum Type { MilitaryHour, Hour, Minute, AmPm }
        public Type type;

        private string amString;
		private string pmString;
		public int CurrentNumber { get; private set; }

        protected override void Start () {
            base.Start();

            // In edit mode nothing below runs, so no localization lookup or listener is set up.
            if(!Application.isPlaying) { return; }

            amString = MonoSingleton<LocalizationManager>.Instance.GetText("MobileAct_0026");
			pmString = MonoSingleton<LocalizationManager>.Instance.GetText("MobileAct_0027");

            onEndEdit.AddListener(OnEndEdit);
            Validate();
        }

        protected void OnEndEdit(string text) {
            Validate();
        }

		public void Increment() {
			CurrentNumber = Wrap(CurrentNumber + 1);
			text = CurrentNumber.ToString ("D2");
           	Validate ();
        }

		public void Decrement() {
			CurrentNumber = Wrap (CurrentNumber - 1);
			text = CurrentNumber.ToString ("D2");
            Validate ();
        }

		/// <summary>
		/// Mathf.Repeat wraps into the range 0 to length minus 1. For example, Minute turns -1 into
		/// 59, and Hour turns 13 into 0, since its range is 0 to 12.
		/// </summary>
		private int Wrap(int number) {
			if (type == Type.MilitaryHour) {
				return (int)Mathf.Repeat (number, 24);
			} 
			else if(type == Type.Hour) {
				return (int)Mathf.Repeat (number, 13);
			} 
			else if(type == Type.Minute) {
				return (int)Mathf.Repeat (number, 60);
			} 
			else if(type == Type.AmPm) {
				return (int)Mathf.Repeat (number, 2);
			}
			return number;
        }

		/// <summary>
		/// The AM and PM strings map to 0 and 1, and unparsable text maps to 0. The clamp keeps the
		/// range that Wrap cycles through, so a Minute text of 75 becomes 59 and -5 becomes 0.
		/// </summary>
		private void Validate() {
			int number = -1;

            if (this.text == amString) {
				number = 0;
			} 
			else if (this.text == pmString) {
				number = 1;
			} 
			else if (!int.TryParse (this.text, out number)) {
				number = 0;
			}
				
			int max = int.MaxValue;
			int min = 0;

			if (type == Type.MilitaryHour) {
				max = 23;
			} 
			else if(type == Type.Hour) {
				max = 12;
			} 
			else if(type == Type.Minute) {
				max = 59;
			} 
			else if(type == Type.AmPm) {
				max = 1;
			}

			number = Mathf.Clamp (number, min, max);
			CurrentNumber = number;

			string outStr = CurrentNumber.ToString("D2");
			if (type == Type.AmPm) {
				outStr = CurrentNumber == 0 ? amString : pmString;
			}
			// Written only when it differs, so text that is already valid is left untouched.
			if (text != outStr) {
				text = outStr;
			}
		}
        
		public void SetValue(string toValue) {
			int number = -1;
			int.TryParse (toValue, out number);
			// Only values above zero are applied; 0, negatives and unparsable text leave the field
			// unchanged.
			if (number > 0) {
				SetValue (number);
			}
		}

		public void SetValue(int toValue) {
			CurrentNumber = Wrap(toValue);
			text = CurrentNumber.ToString ("D2");
			Validate ();
		}
	}
}
