/*
 * A placeable decoration that shows one fixed look and takes no part in growing, jobs or drops.
 * launch runs from Start only when the profile is already loaded. It picks the state named like
 * the GameObject and plays that state's first view. Both launch and LoadParameters parent the
 * decor under PlayerEntities.
 */
using UnityEngine;

public class EntityDecor : EntityBase
{
    protected override void Awake()
    {
        base.Awake();
        WhoAmI = EntityTypes.DECOR;
    }

    public override void Show()
    {
        if (texturedObject != null && !texturedObject.activeSelf)
        {
            texturedObject.SetActive(true);
        }
    }
    public override void Hide()
    {
        if (texturedObject != null && texturedObject.activeSelf)
        {
            texturedObject.SetActive(false);
        }
    }

    void Start()
    {
        if (Profile.loaded)
        {
            launch();
        }
    }


    public override JSONObject Serialize()
    {
        // A decor whose shop item has the same name is not written out and returns null.
        if (shopItem != null && shopItem.name == name)
        {
            return null;
        }
        return base.Serialize();
    }

    public override void LoadParameters(JSONObject data)
    {
        base.LoadParameters(data);
        AttachToParent();
    }

    public override void launch(bool forcibly = false)
    {
        // The launched flag makes this run only once. The first state whose name equals the
        // GameObject's name is used.
        if (launched)
        {
            return;
        }
        launched = true;
        foreach (EntityStateType state in states)
        {
            if (state.name == gameObject.name)
            {
                currentState = state;
                playAnimation(state.situations[0].views[0], 0, false);
                break;
            }
        }
        AttachToParent();
    }

    public override PlaintState ActionState()
    {
        return PlaintState.NONE;
    }

    public override bool setJob(string pName)
    {
        return false;
    }

    public override bool IsReadyForDrop(DropType dropType = DropType.FIELD)
    {
        return false;
    }

    public override void harvest()
    {
    }
    public override void boost()
    {

    }
    public override int boostPrice()
    {
        return 0;
    }

    public override void ChangeState(string stateName)
    {

    }

    public override void NextState()
    { }
    public override bool revert { get; set; }
    public override void stop()
    { }
    /// <summary>
    /// Only an unparented decor is moved under PlayerEntities, so later calls have no further
    /// effect.
    /// </summary>
    public override void AttachToParent()
    {
        if (myTrans.parent == null)
        {
            myTrans.parent = PlayerEntities.instance.gameObject.transform;
        }
    }
    public override void ChangeViewState(AnimationSituation pSituation)
    { }

    public override void OnClick()
    {
    }

    public override void ShowMenu()
    {
    }
    /// <summary>
    /// After placement, the camera centres on the decor and the firework window is initialised and
    /// opened for it.
    /// </summary>
    public override void Placed()
    {
        base.Placed();
        IsoCameraMove.SetTarget(transform.position);

        UIManager.Instance.GetWindow<Firework>().Init(0.7f);
        UIManager.Instance.GetWindow<Firework>().Open(this);
    }
}
