/*
 * One row in a topic word list: shows the word in upper case, toggles the new label and the
 * divider, and requests a definition of the shown word.
 */
using TMPro;
using UnityEngine;

public class TopicWordListItem : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI wordText;
    [SerializeField] private GameObject newLabel;
    [SerializeField] private GameObject defineIcon;
    [SerializeField] private GameObject divider;

    public void Init(string word, bool isComplete, bool setDivider)
    {
        wordText.text = word.ToUpper();
        newLabel.SetActive(isComplete);
        divider.SetActive(setDivider);
    }

    public void SeeDefinition()
    {
        // Passes the upper-cased text, not the original casing.
        UIManager.Instance.QuickDefineModal.DefineWord(wordText.text);
    }
}
