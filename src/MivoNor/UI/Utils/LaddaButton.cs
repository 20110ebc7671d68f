/*
 * Wraps a child Button with a loading state. StartLoading, SetLoading and StopLoading set
 * isLoading and loadingAmount, and UpdateStatus applies them to the fill image, the localized
 * label, the Button's interactable flag and the Animator's IsLoading bool. onStarted and onEnded
 * fire once per change of isLoading, because UpdateStatus compares it with lastIsLoading.
 */
using MivoNor.Localization;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace MivoNor.UI.Utils {
	[RequireComponent(typeof(Animator))]
	public class LaddaButton : MonoBehaviour {
        [Serializable]
        public class LaddaEvent : UnityEvent<LaddaButton> { }


		private Animator _animator;
		private Button _button;
		public Button Button { get { return _button; } }

		[Header("Elements")]
		[SerializeField]
		private Image loadingBackground;
		[SerializeField]
		private TextLocalizer buttonText;

		[Header("Settings")]
		[SerializeField]
		private bool startOnClick = false;
		private bool isLoading;
		private float loadingAmount;

		private bool lastIsLoading;
		private float lastLoadingAmount;
		
		[Space(10)]
		[SerializeField]
		public LaddaEvent onStarted;
		[SerializeField]
		public LaddaEvent onEnded;

		/// <summary>
		/// Defaults to false and is applied in Start, so the Button stays non-interactable until
		/// this property is set to true.
		/// </summary>
		private bool userInteractable;
		public bool interactable {
			get { return userInteractable; }
			set { 
				userInteractable = value;
				UpdateStatus();
			}
		}
		public string text {
			get { return buttonText.text; }
			set { buttonText.text = value; }
		}

		protected void Awake() {
			_animator = GetComponent<Animator>();
			_button	 = GetComponentInChildren<Button> ();
		}

		protected void OnEnable() {
			_button.onClick.AddListener(OnClick);
        }

        protected void Start() {
            UpdateStatus();
        }

		protected void Update() {
            if (lastIsLoading != isLoading) {
				UpdateStatus ();
			}
			if(lastLoadingAmount != loadingAmount) {
				UpdateStatus ();
			}
		}
		
		protected void OnDisable() {
			_button.onClick.RemoveListener(OnClick);
		}

		private void OnClick() {
			if(startOnClick) {
				StartLoading();
			}
        }

		private void UpdateStatus() {
			// The fill image is shown only for a positive amount, so StartLoading, which sets
			// zero, hides it.
			loadingBackground.enabled = loadingAmount > 0;
			loadingBackground.fillAmount = loadingAmount;

			if(isLoading && !lastIsLoading) {
				lastIsLoading = isLoading;
				buttonText.SetText("MobileAct_0025");
                onStarted.Invoke(this);
            }
			else if(!isLoading && lastIsLoading) {
				lastIsLoading = isLoading;
				buttonText.SetText("MobileAct_0009");
                onEnded.Invoke(this);
            }

            lastLoadingAmount = loadingAmount;
			Button.interactable = !isLoading && interactable;
			// IsLoading follows the Button rather than isLoading, so it is also true when loading
			// is off but interactable is false.
			_animator.SetBool("IsLoading", !Button.interactable);
		}
		
		public void SetLoading(float loadingAmount = 0) {
			// An amount of 1 or more counts as finished: loading stops and the fill resets to
			// zero.
			if (loadingAmount >= 1)
			{
				StopLoading();
				return;
			}

			this.loadingAmount 	= loadingAmount;
			isLoading = true;
			UpdateStatus();
		}
		
		public void StopLoading() {
			loadingAmount = 0;
			isLoading = false;
			UpdateStatus();
		}
		
		public void StartLoading() {
			loadingAmount = 0;
			isLoading = true;
			UpdateStatus();
        }
	}
}
