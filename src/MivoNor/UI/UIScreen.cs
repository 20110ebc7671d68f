/*
 * Drives a screen's open and close animation through the Animator's IsOpen bool and records the
 * result in AnimState. Open, or OnEnable after activation, starts CR_Open, and Close starts
 * CR_Close. Each coroutine polls the Animator's base layer at the end of every frame until the
 * Opening or Closing state is left, then runs the callback and raises OnShow or OnHide. In Init,
 * every screen subscribes to the shared ScreenManager's OnScreenChanged, and it closes itself when
 * it is neither the new nor the previous screen.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace MivoNor.UI {
	// Require animator
	[RequireComponent(typeof(Animator))] 
	public class UIScreen : MonoBehaviour {
		public delegate void ScreenChangedDelegate();
		public event ScreenChangedDelegate OnShowing;
		public event ScreenChangedDelegate OnShow;
		public event ScreenChangedDelegate OnHiding;
		public event ScreenChangedDelegate OnHide;

		/// <summary>
		/// Static, so one cached ScreenManager is shared by every UIScreen.
		/// </summary>
		static protected ScreenManager _screenManager;
		protected Animator 	_animator;
		public Animator animator { get { return _animator; } }
		protected const string PARAM_NAME = "IsOpen";
		protected const string OPENING_STATE_NAME = "Opening";
		protected const string CLOSING_STATE_NAME = "Closing";


		public enum AnimState {
			Closed,
			Closing,
			Open,
			Opening
		}
		protected AnimState state;
		public AnimState State { get { return state; } }
		public bool HasFinishedOpening { get { return state == AnimState.Open; } }
		public bool HasFinishedClosing { get { return state == AnimState.Closed; } }

        protected bool isInitialized;

		/// <summary>
		/// Hashed once for all screens, and the Animator calls below use this id rather than the
		/// string.
		/// </summary>
		static protected int openParamId = Animator.StringToHash(PARAM_NAME);

        /// <summary>
        /// Set by Open and read by OnEnable, so a callback given to Open on an inactive screen
        /// still runs once the animation that activation starts has finished.
        /// </summary>
        protected System.Action openCallback;


        static protected ScreenManager ScreenManager {
			get {
				if (_screenManager == null) {
					_screenManager = GameObject.FindObjectOfType<ScreenManager>();
				}
				return _screenManager;
			}
		}

        /// <summary>
        /// Awake and OnEnable both check isInitialized, so Init, and with it the event
        /// subscription, runs only once.
        /// </summary>
        protected virtual void Awake() {
            if(!isInitialized) { Init(); }
        }

		protected virtual void OnEnable() {
			if(!isInitialized) { Init(); }
			StartCoroutine(CR_Open(openCallback));
		}

        protected virtual void OnDestroy() {
            ScreenManager.OnScreenChanged -= ScreenManager_OnScreenChanged;
        }

        protected virtual void Init() {
            _animator = GetComponent<Animator>();
            ScreenManager.OnScreenChanged += ScreenManager_OnScreenChanged;
			isInitialized = true;
        }

        /// <summary>
        /// Example: with screens A, B and C active, a change from A to B leaves A and B to the
        /// manager and closes only C.
        /// </summary>
        private void ScreenManager_OnScreenChanged(UIScreen nextScreen, UIScreen prevScreen) {
            // Close if screen manager has changed current screen to a different screen
            if(this.gameObject.activeSelf && this != nextScreen && this != prevScreen) {
                this.Close();
            }
        }

		public virtual void OpenSelf() {
			ScreenManager.OpenScreen(this);
		}

		/// <summary>
		/// Moves this screen to the end of its siblings so it draws on top. The open animation
		/// starts in OnEnable, or here on a screen still closing (already active, with IsOpen off),
		/// so calling this on an open screen only re-raises OnShowing.
		/// </summary>
		public void Open(System.Action callback = null) {
			this.openCallback = callback;
			this.transform.SetAsLastSibling();
			if(this.gameObject.activeInHierarchy && !_animator.GetBool(openParamId)) { StartCoroutine(CR_Open(callback)); }
			this.gameObject.SetActive(true);
			if(OnShowing != null) { OnShowing(); }
        }

		/// <summary>
		/// The loop ends when the base layer, outside a transition, is no longer in the Opening
		/// state, or when IsOpen has been cleared. Either way, state becomes Open and the callback
		/// and OnShow run.
		/// </summary>
		System.Collections.IEnumerator CR_Open(System.Action callback) {
			bool isOpening 	 = true;
			bool wantsToOpen = true;

			state = AnimState.Opening;
			_animator.SetBool(openParamId, true);

			while(isOpening && wantsToOpen) {
				yield return new WaitForEndOfFrame();
				if(!_animator.IsInTransition(0)) {
					isOpening = _animator.GetCurrentAnimatorStateInfo(0).IsName(OPENING_STATE_NAME);
				}
				wantsToOpen = _animator.GetBool(openParamId);
			}
			state = AnimState.Open;

			if(callback != null) { callback(); }
			if(OnShow != null) { OnShow(); }
		}

		public virtual void CloseSelf() {
			ScreenManager.CloseScreen(this);
		}

		virtual internal void Close(System.Action callback = null) {
			StartCoroutine(CR_Close(callback));
            if(OnHiding != null) { OnHiding(); }
        }

		System.Collections.IEnumerator CR_Close(System.Action callback) {
			bool isClosing 	  = true;
			bool wantsToClose = true;

			state = AnimState.Closing;
			_animator.SetBool(openParamId, false);

			while(isClosing && wantsToClose) {
				yield return new WaitForEndOfFrame();
				if(!_animator.IsInTransition(0)) {
					isClosing = _animator.GetCurrentAnimatorStateInfo(0).IsName(CLOSING_STATE_NAME);
				}
				// If IsOpen is set again during the close, the loop ends early and the object
				// stays active, opening. The callback and OnHide still fire.
				wantsToClose = !_animator.GetBool(openParamId);
			}
			if(wantsToClose) { state = AnimState.Closed; }

			if(callback != null) { callback(); }
            if (OnHide != null) OnHide();

            if(wantsToClose) { gameObject.SetActive(false); }
		}

		/// <summary>
		/// True only while at least one touch exists and the EventSystem's selected object is this
		/// screen's transform or one of its descendants.
		/// </summary>
		public bool IsTouchOnScreen() {
			if (Input.touchCount == 0)
			{
				return false;
			}

			if(EventSystem.current.currentSelectedGameObject != null)
			{
				return EventSystem.current.currentSelectedGameObject.transform.IsChildOf(transform);
			}
			return false;
        }
	}
}
