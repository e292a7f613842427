/*
 * Drives a chest on the map. init stores its chestData and plays the waiting animation, and a
 * click selects the chest and moves the camera to it. kill plays the destroy animation while a
 * coroutine spawns a destroy effect and removes the chest after 1.5 seconds. Symbol names are
 * adjusted to the chest's tier before each animation plays.
 */
using System;
using System.Collections;
using Holoville.HOTween;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// chest object management
/// </summary>
public class chestObject : MonoBehaviour, iClickable
{
	private StatePlayer player;
    public PercentView waitView;
    public PercentView destroyView;

    public chestData data;

    public void init(chestData pData)
    {
        data = pData;

        PlayAnim(waitView);
    }

    private void PlayAnim(PercentView view)
    {
        if (player == null)
        {
            player = GetComponentInChildren<StatePlayer>();
        }

        if (player != null)
        {
            // Every "1" in the symbol name becomes intType and is written back into the view, e.g.
            // a GOLD chest turns each "1" into "4".
            if(data != null)
                view.SymbolName = view.SymbolName.Replace("1", data.intType.ToString());
			
            player.playAnimation(view, 0f);
        }
    }

    /// <summary>
    /// Destroy chest
    /// </summary>
    public void kill()
    {
        StartCoroutine(destroyer());
        PlayAnim(destroyView);
    }

    private IEnumerator destroyer()
    {
        var destroyEffect = Effects.Spawn("destroy", transform.position);
        yield return new WaitForSeconds(1.5f);
        Entities.DestroyEntity(gameObject);
        // The effect is removed here instead of living out the 5 second default from
        // Effects.Spawn.
        Destroy(destroyEffect);
    }



    public void OnClick()
    {
        ShowMenu();
    }

    public void ShowMenu()
    {
        Control.instance.ChangeCurrentTarget(gameObject);
        IsoCameraMove.SetTarget(transform.position);
    }

    public EntityBase getElementAtPoint(Vector3 pPoint, PlaintState pState)
    {
        return null;
    }

    /// <summary>
    /// Click anim
    /// </summary>
    public void AnimateClick()
    {
        // Two yoyo loops of 0.15 s swell the chest and bring it back, then the collider is
        // re-enabled.
        HOTween.To(transform, 0.15f, new TweenParms()
            .Prop("localScale", new Vector3(1.1f, 1.05f, 1.1f))
            .Ease(EaseType.EaseOutBack)
            .Loops(2, LoopType.YoyoInverse)
            .OnComplete(() =>
            {
                if (GetComponent<Collider>())
                {
                    GetComponent<Collider>().enabled = true;
                }
                }));
    }

    public bool canMove()
    {
        return false;
    }

    public bool canClick()
    {
        return true;
    }
}
