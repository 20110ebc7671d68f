using System;
using System.Collections.Generic;
using UnityEngine;

namespace MivoNor.UI {
	/// <summary>
	/// Keeps the current screen and a stack of modals over it, and opens and closes them through
	/// UIScreen.Open and Close.
	/// - Opening a screen closes the previous one and every open modal, then raises
	///   OnScreenChanged(next, prev) (each UIScreen then closes any other active screen).
	/// - A modal is pushed before OnModalOpening and popped before OnModalClosing, so HasModalOpen is
	///   false while the last modal's OnModalClosing runs. OnModalClosed follows its close animation.
	/// - Closing a screen leaves the modals open; the closed screen is passed as prev to the next
	///   OnScreenChanged.
	/// </summary>
	public class ScreenManager : MonoBehaviour {
		public static event Action<UIScreen, UIScreen> OnScreenChanged;
		public static event Action<UIModal> OnModalOpening;
		public static event Action<UIModal> OnModalClosing;
		public static event Action<UIModal> OnModalClosed;

		readonly List<UIModal> modals = new List<UIModal>();
		UIScreen lastScreen;

		public UIScreen CurrentScreen { get; private set; }
		public UIModal CurrentModal { get { return modals.Count > 0 ? modals[modals.Count - 1] : null; } }
		public bool HasModalOpen { get { return modals.Count > 0; } }

		/// <summary>
		/// A modal opened this way replaces the open modals.
		/// </summary>
		public void OpenScreen(UIScreen screen) {
			if (screen == null) { return; }
			UIModal modal = screen as UIModal;
			if (modal != null) {
				OpenModal(modal, true);
				return;
			}
			if (screen == CurrentScreen) {
				Show(screen);
				return;
			}
			UIScreen prev = CurrentScreen != null ? CurrentScreen : lastScreen;
			CurrentScreen = screen;
			lastScreen = null;
			CloseAllModals();
			if (prev != null && prev != screen && IsShown(prev)) { prev.Close(); }
			Show(screen);
			if (OnScreenChanged != null) { OnScreenChanged(screen, prev); }
		}

		public void CloseScreen(UIScreen screen) {
			if (screen == null) { return; }
			UIModal modal = screen as UIModal;
			if (modal != null) {
				if (modals.Remove(modal)) {
					CloseModal(modal);
				} else if (IsShown(modal)) {
					modal.Close();
				}
				return;
			}
			if (screen == CurrentScreen) {
				lastScreen = screen;
				CurrentScreen = null;
			}
			if (IsShown(screen)) { screen.Close(); }
		}

		internal void OpenModal(UIModal modal, bool replaceCurrent) {
			if (modal == null) { return; }
			bool wasOpen = modals.Contains(modal);
			var replaced = new List<UIModal>();
			if (replaceCurrent) {
				replaced.AddRange(modals);
				replaced.Remove(modal);
				modals.Clear();
			} else {
				modals.Remove(modal);
			}
			modals.Add(modal);
			if (!wasOpen && OnModalOpening != null) { OnModalOpening(modal); }
			Show(modal);
			// The new modal is already on the stack, so HasModalOpen stays true while these close.
			for (int i = replaced.Count - 1; i >= 0; i--) { CloseModal(replaced[i]); }
		}

		void CloseAllModals() {
			var open = new List<UIModal>(modals);
			modals.Clear();
			for (int i = open.Count - 1; i >= 0; i--) { CloseModal(open[i]); }
		}

		/// <summary>
		/// The modal is already off the stack.
		/// </summary>
		void CloseModal(UIModal modal) {
			if (OnModalClosing != null) { OnModalClosing(modal); }
			if (modal == null || !modal.gameObject.activeSelf) {
				RaiseClosed(modal);
			} else {
				modal.Close(() => RaiseClosed(modal));
			}
		}

		/// <summary>
		/// Not raised when the modal was opened again during its close.
		/// </summary>
		void RaiseClosed(UIModal modal) {
			if (!modals.Contains(modal) && OnModalClosed != null) { OnModalClosed(modal); }
		}

		static bool IsShown(UIScreen screen) {
			return screen.gameObject.activeSelf && screen.State != UIScreen.AnimState.Closing;
		}

		/// <summary>
		/// A screen that is still closing is switched off first to open afresh, so its close ends
		/// without its callback or OnHide. A close that began while the open
		/// animation ran leaves State at Open, but IsOpen is off then.
		/// </summary>
		static void Show(UIScreen screen) {
			if (screen.gameObject.activeSelf && (screen.State == UIScreen.AnimState.Closing || !screen.animator.GetBool("IsOpen"))) {
				screen.StopAllCoroutines();
				screen.gameObject.SetActive(false);
			}
			screen.Open();
		}
	}
}
