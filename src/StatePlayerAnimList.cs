/*
 * Before each play or change it swaps the Animator's controller for the one listed under the
 * view's SymbolName, so one set of animations can drive different controllers, and then hands over
 * to StatePlayerAnim.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Script for objects whose animation configurates from machine, but have
/// different AnimationControllers with the same animations
/// </summary>
public class StatePlayerAnimList : StatePlayerAnim
{
    [Serializable]
    public struct ControllerFromSymbol
    {
        public string name;

        public RuntimeAnimatorController controller;
    }

    [SerializeField]
    private List<ControllerFromSymbol> controllers = new List<ControllerFromSymbol>();

    private void checkController(PercentView newView)
    {
        // An empty SymbolName or no match leaves the current controller in place; when names
        // repeat, the first entry wins.
        if (!string.IsNullOrEmpty(newView.SymbolName))
        {
            List<ControllerFromSymbol> findedControllers = controllers.FindAll(c =>  c.name == newView.SymbolName);
            if (findedControllers.Count > 0)
            {
                animator.runtimeAnimatorController = findedControllers[0].controller;
            }
        }
    }

    public override void changeAnimation(PercentView newView)
    {
        checkController(newView);

        base.changeAnimation(newView);
    }

    public override bool playAnimation(PercentView newView, float timePlay = 0)
    {
        checkController(newView);

        return base.playAnimation(newView, timePlay);
    }

}
