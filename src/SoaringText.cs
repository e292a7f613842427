/*
 * Shows one localized line of floating text and later fades and scales it away. Show or Init makes
 * the text visible and sets timer to 0; Update advances it each frame, and once it passes delay,
 * or when Hide is called, AnimStart plays both tweens. A timer of -1 means idle.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoaringText : MonoBehaviour {
    
    [SerializeField]
    Text text;
    
    public float delay;
    float duration=1;
    float timer=-1;
    
    [SerializeField]
    private TweenColor colorTweener;
    [SerializeField]
    private TweenScale scaleTweener;
    
    private int prevLvl;
    
    public static SoaringText instance;
    
    public void Show(string pText)
    {
        string _text = Language.GetValue(pText);
        Init(_text);
    }

    public void Show(int level)
    {
        string _text = Language.GetValue("REQUIRED_LEVEL", level.ToString());
        Init(_text);
    }
    
    /// <summary>
    /// Ignored while the text is still active, so a new message cannot replace one that is on
    /// screen.
    /// </summary>
    public void Init(string pText)
    {
        if (!text.gameObject.activeSelf)
        {
            text.gameObject.SetActive(true);
            text.gameObject.transform.localScale = Vector3.one;
            text.color = Color.white;
            text.text = pText;
            timer = 0;
        }
    }
    
    public void Hide()
    {
        AnimStart();
    }
    
    void Awake()
    {
        instance = this;
    }
    
    void AnimStart()
    {
        // Acts only while counting: a Hide in the same frame as Init, with timer still 0, does
        // nothing.
        if (timer > 0)
        {
            timer = -1;

            // Replaces any earlier callbacks; deactivating the text at the end is what lets the
            // next Init through.
            scaleTweener.onFinished = new System.Collections.Generic.List<EventDelegate>
            {
                new EventDelegate(
                    delegate
                    {
                        text.gameObject.SetActive(false);
                    }
                )
            };
            
            colorTweener.duration = duration;
            scaleTweener.duration = duration;
            
            scaleTweener.ResetToBeginning();
            colorTweener.ResetToBeginning();
            
            colorTweener.PlayForward();
            scaleTweener.PlayForward();
        }
    }
    
	void Update ()
    {
	    if (timer >= 0)
        {
            timer += Time.deltaTime;
            
            if (timer > delay)
            {
                AnimStart();
            }
        }
	}
}
