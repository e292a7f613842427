/*
 * Plays named animations on an object and reports when they finish. StatePlayer is the abstract
 * base: it defines revert, play and change calls, clip lookup and an AnimationComplete event that
 * Completed raises. StatePlayerAnim fires Animator triggers, or plays a legacy Animation when
 * there is no Animator, and mirrors by negating the x scale and swapping in a preset local
 * position. Its coroutines fire a trigger, watch the current clip name until it changes or a
 * timeout passes, and then call Completed. Each play or change call first stops all running
 * coroutines, so only the latest sequence continues.
 */
using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// аниматор для объекта
/// </summary>
public abstract class StatePlayer : MonoBehaviour
{  
    protected bool isRevert;
    public string symbolName;
    
    public abstract bool revert
    {
        get;
        set;
    }

    public abstract bool playAnimation(PercentView newView, float timePlay = 0);
    
    public abstract void changeAnimation(PercentView newView);

    public abstract string AnimationFile();

    /// <summary>
    /// Backing delegate for AnimationComplete; Completed invokes it and does nothing when there are
    /// no subscribers.
    /// </summary>
    private AnimationCompleteHandler animationComplete = null;
    
    public event AnimationCompleteHandler AnimationComplete
    {
        add
        {
            animationComplete += value;
        }
        remove
        {
            animationComplete -= value;
        }
    }
    
    public void Completed()
    {
        if ( animationComplete != null ) 
            animationComplete();
    }
}

public class StatePlayerAnim : StatePlayer
{
    protected Animator animator;

    public Vector3 normalPos;
    public Vector3 revertPos;
    
    private string state = string.Empty;
    private bool started = false;
    private string exTrigger = string.Empty;

    void Awake ()
    {
        animator = GetComponent<Animator>();
    }

    public override bool revert
    {
        get
        { return isRevert; }
        set
        {
            // The early return matters because every real change negates the x scale: setting true
            // twice would otherwise flip the object back. Example: x = 1 becomes -1 on true and 1
            // again on false.
            if(isRevert == value)
                return ;
            
            isRevert = value;
            
            transform.localScale = new Vector3( -transform.localScale.x,
                                                 transform.localScale.y,
                                                 transform.localScale.z );
            if (isRevert)
            {
                transform.localPosition = revertPos;
            }
            else
            {
                transform.localPosition = normalPos;
            }
        }
    }

    public override void changeAnimation (PercentView newView)
    {
        // PERMANENT fires the trigger at once and completes after 5 s; DELAYED re-fires it forever
        // with pauses between delayMin and delayMin + delayDelta; anything else plays once and
        // completes when the clip changes or times out. An inactive object is activated together
        // with its parent first.
        StopAllCoroutines();
        
        if(!gameObject.activeSelf || !gameObject.activeInHierarchy)
        {
            gameObject.SetActive( true );
            gameObject.transform.parent.gameObject.SetActive( true );
        }
        
        symbolName = newView.name;
        if(newView.mirrorLR == mirrorType.YES)
            revert = true;
        else if(newView.mirrorLR == mirrorType.NO)
            revert = false;
        else if(newView.mirrorLR == mirrorType.RANDOM)
            revert = UnityEngine.Random.value > 0.5f;

        if(newView.loop == loopType.PERMANENT)
        {
            StartCoroutine(playAnimationByTime(newView.name, 0, 5f));
        }
        else if (newView.loop == loopType.DELAYED)
        {

            StartCoroutine(playAnimationLoop(newView.name, newView.delayMin, newView.delayMin + newView.delayDelta));
        }
        else
        {
            StartCoroutine(WaitForAnimation(newView.name));
        }
    }

    public override bool playAnimation(PercentView newView, float timePlay = 0)
    {
        // DELAYED plays once after a random delay between delayMin and delayMin + delayDelta,
        // PLAY_ONCE plays without delay, and anything else completes after timePlay seconds, which
        // defaults to 0.
        StopAllCoroutines();
        
        if(!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
        
        symbolName = newView.name;
        if(newView.mirrorLR == mirrorType.YES)
            revert = true;
        else if(newView.mirrorLR == mirrorType.NO)
            revert = false;
        else if(newView.mirrorLR == mirrorType.RANDOM)
            revert = UnityEngine.Random.value > 0.5f;

        if(!gameObject.activeSelf || !gameObject.activeInHierarchy)
        {
            gameObject.SetActive( true );
            gameObject.transform.parent.gameObject.SetActive( true );
        }
        
        if (newView.loop == loopType.DELAYED)
        {
            StartCoroutine(WaitForAnimation(newView.name, UnityEngine.Random.value * newView.delayDelta + newView.delayMin, timePlay));

        }
        else if(newView.loop == loopType.PLAY_ONCE) 
        {
            StartCoroutine(WaitForAnimation(newView.name, 0, timePlay));
        }
        else {
            StartCoroutine(playAnimationByTime(newView.name, 0, timePlay));
        }
        
        return true;
    }

    private void doPlay(string pName)
    {
        // Names are trimmed. A different earlier trigger is reset first, so it cannot fire after
        // the new one.
        if (animator != null)
        {
            if(!string.IsNullOrEmpty(exTrigger) &&
               exTrigger != pName.Trim())
                animator.ResetTrigger(exTrigger);
            
            exTrigger = pName.Trim();
            animator.StopPlayback();
            animator.SetTrigger(pName.Trim());
        }
        else if (GetComponent<Animation>() != null)
        {
            GetComponent<Animation>().Play(pName.Trim());
        }
    }

    void Start()
    {
        // The coroutines below wait for this flag and then one more frame before they touch the
        // Animator.
        started = true;
    }

    private IEnumerator playAnimationByTime(string pName, float delay = 0, float tmPlay = 5f)
    {       
        if(delay > 0)
            yield return new WaitForSeconds(delay);

        doPlay(pName);

        yield return new WaitForSeconds(tmPlay);
        
        Completed();
    }

    private IEnumerator playAnimationLoop(string pName, float pMinDelay = 0, float pMaxDelay=0)
    {
        // Records the current clip, fires the trigger and waits up to 5 s for the clip to change.
        // Then, forever, it waits up to 5 s for the clip to leave the triggered one, pauses for a
        // random time of at least 0.25 s and fires again. Example: delays of 0 to 0.1 s still give
        // a 0.25 s pause.
        while (!started) {
            yield return null;
        }
        
        yield return null;
        float timeLeft = 5f;

        //дождемся назначения анимации 
        state = AnimationFile();
        
        doPlay(pName);
        while ((string.IsNullOrEmpty(state) || 
            state == AnimationFile()) && timeLeft > 0f)
        {
            timeLeft -= UnityEngine.Time.deltaTime;
            yield return null;
        }
        
        // зададим переменную, как только анимация обновится - перезапустим
        state = AnimationFile();

        while (true)
        {
            timeLeft = 5f;
            //в ожидании изменения анимации
            if (!string.IsNullOrEmpty(state))
            {
                while (state == AnimationFile() && timeLeft > 0f)
                {
                    timeLeft -= UnityEngine.Time.deltaTime;
                    yield return null;
                }
            }
            
            yield return new UnityEngine.WaitForSeconds(Mathf.Max(0.25f, UnityEngine.Random.Range(pMinDelay, pMaxDelay)));
            
            doPlay(pName);
        }
    }
    
    private IEnumerator WaitForAnimation(string pName, float delay = 0, float tmPlay = 5f)
    {
        // The first phase matches playAnimationLoop. The second phase waits for the clip to change
        // again, for up to tmPlay seconds when tmPlay is above 1 and 5 s otherwise, so tmPlay 0
        // gives 5 s and 3 gives 3 s. Completed is called even on a timeout.
        while (!started) {
            yield return null;
        }

        yield return null;

        if(delay > 0)
            yield return new UnityEngine.WaitForSeconds(delay);
        
        float timeLeft = 5f;

        //дождемся назначения анимации 
        state = AnimationFile();
        
        doPlay(pName);
        while ((string.IsNullOrEmpty(state) ||
            state == AnimationFile()) && timeLeft > 0f)
        {
            timeLeft -= UnityEngine.Time.deltaTime;
            yield return null;
        }
        
        // зададим переменную, как только анимация обновится - перезапустим
        state = AnimationFile();
        timeLeft = (tmPlay > 1) ? tmPlay : 5;
        //в ожидании изменения анимации
        if (!string.IsNullOrEmpty(state))
        {
            while (state == AnimationFile() && timeLeft > 0f)
            {
                timeLeft -= UnityEngine.Time.deltaTime;
                yield return null;
            }
        }
        
        Completed();
    }

    public override string AnimationFile()
    {
        // Name of the first clip playing on layer 0, or empty when there is no Animator or no
        // clip.
        if (animator != null)
        {
            AnimatorClipInfo[] clipInfos = animator.GetCurrentAnimatorClipInfo(0);
            
            if(clipInfos.Length > 0)
                return clipInfos[0].clip.name;
        }
        return string.Empty;
    }
}
