/*
 * Gives a UI element press feedback by scaling it and shifting its tint on pointer down and up,
 * and plays a tap sound on press. Awake records the starting scale and sets up the scale tween,
 * plus a colour tween when an Image is present. Both pointer events go through OnPress. OnPress
 * chooses scale and colour targets from whether the pointer is down and still over this object. A
 * white Image is switched to the additive material while it is tinted, and it returns to normal
 * when the release colour tween finishes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class EnhancedButton : MonoBehaviour, IEventSystemHandler, IPointerDownHandler, IPointerUpHandler
{
    [SerializeField]
    Vector3 hover = new Vector3(1.1f, 1.1f, 1.1f);
    [SerializeField]
    Vector3 pressed = new Vector3(0.9f, 0.9f, 0.9f);

    [SerializeField]
    private Color pressedColor;
    [SerializeField]
    private Color hoverColor;
    [SerializeField]
    private float duration = 0.1f;

    /// <summary>
    /// Rest scale taken in Awake; every scale target is a multiple of it, and OnDisable restores
    /// it.
    /// </summary>
    Vector3 mScale;

    TweenScale scaleTweener;
    TweenColor colorTweener;

    Image image;
    Image[] images;

    public enum Trigger
    {
        OnClick,
        OnMouseOver,
        OnMouseOut,
        OnPress,
        OnRelease,
    }
    public Trigger trigger;
    public float volume = 1f, pitch = 1f;

    public virtual void OnPointerDown(PointerEventData eventData)
    {
        OnPress(true, eventData);
    }

    public virtual void OnPointerUp(PointerEventData eventData)
    {
        OnPress(false, eventData);
    }

    void Awake()
    {
        scaleTweener = GetComponent<TweenScale>();
        image = GetComponent<Image>();
        mScale = transform.localScale;
        if (!scaleTweener)
            scaleTweener = gameObject.AddComponent<TweenScale>();
        scaleTweener.duration = duration;

        if (!image)
            return;

        if (!colorTweener)
            colorTweener = gameObject.AddComponent<TweenColor>();

        colorTweener.duration = duration;

        images = new Image[] { GetComponent<Image> () };
    }

    void OnDisable()
    {
        if (scaleTweener)
        {
            // Resets the scale so that being disabled mid-press does not leave the element shrunk
            // or grown.
            scaleTweener.value = mScale;
            scaleTweener.enabled = false;
        }
    }

    void OnPress(bool isPressed, PointerEventData eventData)
    {
        // True when the pointer's hovered list contains this object, so releasing elsewhere
        // restores the rest scale instead of the hover scale.
        bool over = eventData.hovered.Find(g => g.Equals(gameObject)) != null;

        // With a rest scale of (2,2,2), pressing targets (1.8,1.8,1.8), releasing over the object
        // targets (2.2,2.2,2.2), and releasing elsewhere targets (2,2,2).
        TweenScale tween = TweenScale.Begin(gameObject, duration, isPressed ? Vector3.Scale(mScale, pressed) : (over ? Vector3.Scale(mScale, hover) : mScale));
        tween.method = UITweener.Method.EaseInOut;



        // Black under an additive blend adds nothing, so the switch is not visible until the
        // colour tween brightens the image.
        if (image && image.color == Color.white)
        {
            Materials.ToggleSpriteMode(images, Materials.SpriteMode.Additive);
            image.color = Color.black;

        }

        if (isPressed)
        {
            Control.GUIClick = true;
            SoundControl.instance.PlaySound("Tap");
        }

        if (image)
            TweenColor.Begin(gameObject, duration, isPressed ? pressedColor : (over ? hoverColor : Color.black));

        if (!colorTweener)
            return;

        // Clearing keeps callbacks from earlier releases from piling up on the same tweener.
        colorTweener.onFinished.Clear();

        if(!isPressed)

            colorTweener.onFinished.Add(new EventDelegate(()=>
                {  

                    // Runs only when a release tween finishes, which puts the image back to its
                    // normal material and white tint.
                    Materials.ToggleSpriteMode(images, Materials.SpriteMode.Normal);
                    image.color = Color.white;
                }));
    }

   
}
