/*
 * Pulses a storage icon using NGUI scale and color tweeners on a UnityEngine.UI image. DoTween
 * picks either a short additive flash (Pulse) or a longer settle (FinalPulseAnimation) that fades
 * the color back to white. When the settle finishes, its onFinished callback restores normal
 * sprite mode and, for storage icons, hides the image again. Awake fixes the scale tween to shrink
 * from 1.2 to 1 with ease-in-out.
 */
using UnityEngine;

public class StoreIcon : MonoBehaviour
{
    [SerializeField]
    private TweenScale iconScaleTweener;
    [SerializeField]
    private TweenColor iconColorTweener;
    [SerializeField]
    public UnityEngine.UI.Image image;

    public bool IsStorage;

    private void Awake()
    {
        iconScaleTweener.method = UITweener.Method.EaseInOut;
        iconScaleTweener.to = Vector3.one;
        iconScaleTweener.from = Vector3.one * 1.2f;
        iconColorTweener.method = UITweener.Method.EaseInOut;
    }

    /// <summary>
    /// ResetToBeginning followed by PlayForward restarts the scale tween from 1.2 each time the
    /// object is enabled.
    /// </summary>
    void OnEnable()
    {
        iconScaleTweener.PlayForward();
        iconScaleTweener.ResetToBeginning();
        iconScaleTweener.PlayForward();
    }

    /// <summary>
    /// Storage icons are shown while a pulse runs. Only the final pulse registers the callback that
    /// hides them again, so a plain Pulse leaves the image visible.
    /// </summary>
    public void DoTween(bool finalPulse = false)
    {
        if (IsStorage)
        {
            this.image.enabled = true;
        }

        if (finalPulse)
        {
            FinalPulseAnimation(0.2f);
        }
        else
        {
            Pulse();
        }
        
    }

    public virtual void ColorTweenerOnFinished()
    {
        Materials.ToggleSpriteMode(new UnityEngine.UI.Image[] { image }, Materials.SpriteMode.Normal);
        iconColorTweener.onFinished = null;
        image.color = Color.white;

        if (IsStorage)
        {
            this.image.enabled = false;
        }
    }

    public virtual void Pulse()
    {
        iconScaleTweener.duration = 0.1f;
        iconScaleTweener.ResetToBeginning();
        iconScaleTweener.PlayForward();

        // Additive mode combined with a black-to-white color tween produces a flash.
        Materials.ToggleSpriteMode(new UnityEngine.UI.Image[] { image }, Materials.SpriteMode.Additive);
        iconColorTweener.from = Color.black;
        iconColorTweener.to = Color.white;
        iconColorTweener.duration = 0.1f;
        iconColorTweener.ResetToBeginning();
        iconColorTweener.PlayForward();
    }

    public void FinalPulseAnimation(float duration)
    {
        iconScaleTweener.duration = duration;
        iconScaleTweener.ResetToBeginning();
        iconScaleTweener.PlayForward();


        iconColorTweener.duration = duration;
        // Assigning a new list keeps exactly one callback; ColorTweenerOnFinished clears it so
        // later plain pulses do not trigger it.
        iconColorTweener.onFinished = new System.Collections.Generic.List<EventDelegate>() { new EventDelegate(ColorTweenerOnFinished) };
        // Starting from the current color lets an interrupted flash blend back to white.
        iconColorTweener.from = image.color;
        iconColorTweener.to = Color.white;
        iconColorTweener.ResetToBeginning();
        iconColorTweener.PlayForward();
    }
}
