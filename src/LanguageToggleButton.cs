/*
 * Switches a language button between two looks: chosen shows the check image and the active text
 * with no frame, and unchosen shows the frame and the passive text.
 */
using UnityEngine;
using UnityEngine.UI;

public class LanguageToggleButton : MonoBehaviour
{
    [SerializeField] private GameObject okImage;
    [SerializeField] private Image frameImage;
    [SerializeField] private GameObject activeText;
    [SerializeField] private GameObject passiveText;

    /// <summary>
    /// All four references must be set in the inspector, or this throws.
    /// </summary>
    public void SetActive(bool active)
    {
        if (active)
        {
            okImage.SetActive(true);
            frameImage.enabled = false;
            passiveText.SetActive(false);
            activeText.SetActive(true);
        }
        else
        {
            okImage.SetActive(false);
            frameImage.enabled = true;
            activeText.SetActive(false);
            passiveText.SetActive(true);
        }
    }
}
