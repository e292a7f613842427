/*
 * Shows a value as the fill of an Image, kept in the 0..1 range.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExpSlider : MonoBehaviour
{
    public Image fillImage;

    private float fillAmount;

    public float value
    {
        get
        {
            return fillAmount;
        }
        set
        {
            // Clamps: 1.5 stores 1, -0.2 stores 0.
            fillAmount = value <= 0 ? 0f : value > 1 ? 1f : value;

            fillImage.fillAmount = fillAmount;
        }
    }
}
