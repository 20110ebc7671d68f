/*
 * Extends the Button's color tint to its child Images and Texts. On each state change, it picks
 * the ColorBlock color for the new state and fades each active child graphic to it over
 * fadeDuration, using one coroutine per graphic.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ParentButton : Button {

    private List<Image> childImages;
    private List<Text> childText;

    protected override void DoStateTransition(SelectionState state, bool instant) {
        base.DoStateTransition(state, instant);
        if (transition == Selectable.Transition.ColorTint) {
            // Rebuilt on every state change, so children added or enabled later are included.
            childImages = new List<Image>(gameObject.GetComponentsInChildren<Image>());
            childText = new List<Text>(gameObject.GetComponentsInChildren<Text>());
            if (childImages != null) {
                Color color;
                switch (state) {
                    case SelectionState.Normal:
                        color = colors.normalColor;
                        break;
                    case SelectionState.Highlighted:
                        color = colors.highlightedColor;
                        break;
                    case SelectionState.Pressed:
                        color = colors.pressedColor;
                        break;
                    case SelectionState.Disabled:
                        color = colors.disabledColor;
                        break;
                    // Any other state uses the normal color.
                    default:
                        color = colors.normalColor;
                        break;
                }

                // Fades still running from an earlier state are stopped, so they don't fight
                // over the same colors.
                StopAllCoroutines();

                foreach (Image im in childImages) {
                    // The button's own graphics, images on objects named Highlight, and inactive
                    // graphics are skipped.
                    if (im.gameObject != gameObject && im.gameObject.name != "Highlight" && im.isActiveAndEnabled) {
                        StartCoroutine(CR_FadeImage(im, color, colors.fadeDuration));
                    }
                }

                foreach (Text t in childText) {
                    if (t.gameObject != gameObject && t.isActiveAndEnabled) {
                        StartCoroutine(CR_FadeText(t, color, colors.fadeDuration));
                    }
                }
            }
        }        
    }

    IEnumerator CR_FadeImage(Image image, Color targetColour, float time) {
        Color startColour = image.color;
        float elapsed = 0f;
        // Example: a fadeDuration of 0.1 with frames of about 0.02 seconds gives around six lerp
        // steps. The line after the loop sets the exact target, since elapsed can pass the time
        // between steps.
        while (elapsed <= time) {
            image.color = Color.Lerp(startColour, targetColour, elapsed / time);
            elapsed += Time.smoothDeltaTime;
            yield return null;
        }
        image.color = targetColour;
    }

    /// <summary>
    /// Does for a Text what CR_FadeImage does for an Image, with the same steps.
    /// </summary>
    IEnumerator CR_FadeText(Text text, Color targetColour, float time) {
        Color startColour = text.color;
        float elapsed = 0f;
        while (elapsed <= time) {
            text.color = Color.Lerp(startColour, targetColour, elapsed / time);
            elapsed += Time.smoothDeltaTime;
            yield return null;
        }
        text.color = targetColour;
    }
}
