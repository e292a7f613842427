/*
 * Plays a tab's "Pressed" or "Normal" animation to match whether it is the selected bank page.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIBankTab : MonoBehaviour
{
    public Animation myAnimator;
    
    [HideInInspector]
    public bool exActive = false;

    private void Awake()
    {
        myAnimator = GetComponent<Animation>();
    }

    /// <summary>
    /// "Pressed" plays on every activation, even when already active, while "Normal" plays only
    /// when an active tab turns inactive; e.g. true, true, false plays Pressed, Pressed, Normal.
    /// Does nothing without an Animation component.
    /// </summary>
    public void Reset(bool pActivate)
    {
        if(myAnimator == null)
        {
            return;
        }
        if (exActive != pActivate)
        {
            if (!pActivate)
            {
                myAnimator.Play("Normal");
            }
            else
            {
                myAnimator.Play("Pressed");
            }
        }
        else
        {
            if (pActivate)
            {
                myAnimator.Play("Pressed");
            }
        }
        exActive = pActivate;
    }
}
