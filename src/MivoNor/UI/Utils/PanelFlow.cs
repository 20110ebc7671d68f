/*
 * Shows one CanvasGroup panel at a time by toggling GameObjects, and keeps a history list that
 * works as a back stack. GoToPanel pushes the panel it leaves, GoToPreviousPanel pops the last
 * entry, GoBackToPanel cuts the history back to an earlier panel, and GoToNextPanel follows the
 * order of the panels array. Each change raises OnPanelChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MivoNor.Utils;
using UnityEngine;

namespace MivoNor.UI.Utils {
    public class PanelFlow : MonoBehaviour {
        
        public delegate void PanelChangedDelegate();
        public event PanelChangedDelegate OnPanelChanged;

        [SerializeField]
        protected CanvasGroup[] panels;
        private CanvasGroup currentPanel;
        public CanvasGroup CurrentPanel { get { return currentPanel; } }
        /// <summary>
        /// Returns 0 when no panel is current, and -1 when the current panel is not in the panels
        /// array.
        /// </summary>
        public int CurrentPanelIndex {
            get {
                if(CurrentPanel == null) { return 0; }
                return Array.IndexOf(panels, CurrentPanel);
            }
        }
        public CanvasGroup openAtStart;

		[Space(10)]
		[SerializeField]
		private bool doesGoBackOnEscape = false;

		[SerializeField]
		[ReadOnly]
		private List<CanvasGroup> panelHistory = new List<CanvasGroup>();

        protected virtual void Start() {
            if (openAtStart != null) {
                // Every panel is hidden before openAtStart is shown.
                for (int i = 0; i < panels.Length; ++i) {
                    panels[i].gameObject.SetActive(false);
                }
                GoToPanel(openAtStart);
            }
        }

        protected void OnDestroy() {
            OnPanelChanged = null;
        }

		private void VRInput_OnCancel() {
			if (doesGoBackOnEscape) {
				// On cancel, the flow steps back unless the current panel is named
				// GroupDetailsPanel, in which case only a log line is written.
				if (!currentPanel.name.Equals("GroupDetailsPanel")) {
					GoToPreviousPanel ();
				}
				else
				{
					Debug.Log("Display Pop UP confirmation");
				}
					
			}
		}

        public virtual void GoToPanel(CanvasGroup panel)
        {
            if (currentPanel != null)
            {
                currentPanel.gameObject.SetActive(false);
                panelHistory.Add(currentPanel);
            }

            panel.gameObject.SetActive(true);
            currentPanel = panel;

            if (OnPanelChanged != null) { OnPanelChanged(); }
        }
        
		/// <summary>
		/// Removes the panel's first history entry and every later one, then shows the panel.
		/// Example: with history [A, B, C] and D current, GoBackToPanel(B) leaves [A] with B
		/// current. A panel that is not in the history is ignored.
		/// </summary>
		public virtual void GoBackToPanel(CanvasGroup panel) {
			if (panelHistory.Contains (panel)) {
				int index = panelHistory.IndexOf (panel);
				panelHistory.RemoveRange (index, panelHistory.Count - index);

				if (currentPanel != null) {
					currentPanel.gameObject.SetActive (false);
				}

				panel.gameObject.SetActive (true);
				currentPanel = panel;

				if (OnPanelChanged != null) {
					OnPanelChanged ();
				}
			}
		}
        
        public virtual void GoToNextPanel()
        {
            int nextPanel = -1;
            for (int i = 0; i < panels.Length; ++i)
            {
                if (panels[i] == currentPanel)
                {
                    nextPanel = i;
                    break;
                }
            }

            // The upper bound keeps the last panel from advancing. A current panel that is not in
            // the array leaves nextPanel at -1, and nothing happens.
            if (nextPanel >= 0 && nextPanel < panels.Length - 1)
            {
                GoToPanel(panels[++nextPanel]);
            }
        }
        
        public virtual void GoToPreviousPanel()
        {
            if (panelHistory.Count == 0) { return; }

            if (currentPanel != null)
            {
                currentPanel.gameObject.SetActive(false);
            }
            CanvasGroup previous = panelHistory.Last();
            previous.gameObject.SetActive(true);
            currentPanel = previous;
            panelHistory.RemoveAt(panelHistory.Count - 1);

            if (OnPanelChanged != null) { OnPanelChanged(); }
        }
        
        public virtual void ResetToFirstPanel()
        {
            if (panelHistory.Count > 0)
            {
                CanvasGroup first = panelHistory.First();
                panelHistory.Clear();
                if (currentPanel != null)
                {
                    currentPanel.gameObject.SetActive(false);
                    // Cleared before GoToPanel so that the panel being left is not pushed back
                    // into the emptied history.
                    currentPanel = null;
                }
                GoToPanel(first);
            }
            else if (openAtStart != null)
            {
                GoToPanel(openAtStart);
            }
        }
    }
}
