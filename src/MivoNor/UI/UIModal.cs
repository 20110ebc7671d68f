using System;

namespace MivoNor.UI {
	/// <summary>
	/// A screen shown over the current screen. OpenSelf(true) replaces the open modals (they close),
	/// OpenSelf(false) stacks this one over them; OpenSelf() replaces. CloseSelf pops it.
	/// </summary>
	public class UIModal : UIScreen {
		public override void OpenSelf() {
			OpenSelf(true);
		}

		public virtual void OpenSelf(bool replaceCurrent) {
			ScreenManager.OpenModal(this, replaceCurrent);
		}

		/// <summary>
		/// A second plain Close while already closing (a screen change closes every other screen)
		/// would run the close twice.
		/// </summary>
		internal override void Close(Action callback = null) {
			if (callback == null && state == AnimState.Closing && gameObject.activeSelf) { return; }
			base.Close(callback);
		}
	}
}
