/*
 * A mailbox entity that shows only its closed sprite. Launching it sets the default state if none
 * is set and makes the closed sprite the textured object, so Show and Hide act on that sprite. Its
 * other EntityBase operations do nothing or return neutral values: it never takes jobs or drops,
 * Serialize returns null, and LoadParameters ignores its data.
 */
using UnityEngine;

public class EntityMailBox : EntityBase
{
    #region Inspector values

    public GameObject closedSprite;
    public GameObject openedSprite;

    #endregion

    #region awake/start()

    protected override void Awake()
    {
        base.Awake();
        WhoAmI = EntityTypes.MAILBOX;
    }

    public override void Show()
    {
        if ((texturedObject != null) && !texturedObject.activeSelf)
            texturedObject.SetActive(true);
    }

    public override void Hide()
    {
        if ((texturedObject != null) && texturedObject.activeSelf)
            texturedObject.SetActive(false);
    }

    private void Start()
    {
        launch();
    }

    #endregion
    
    #region entityBase

    public override JSONObject Serialize()
    {
        return null;
    }

    public override void LoadParameters(JSONObject data)
    {
    }

    public override void launch(bool forcibly = false)
    {
        if (currentState == null)
        {
            ChangeState(defaultState);
        }

        // Show and Hide act on texturedObject, so pointing it at the closed sprite ties them to
        // that sprite.
        texturedObject = closedSprite;
        openedSprite.SetActive(false);
        closedSprite.SetActive(true);
    }

    public override PlaintState ActionState()
    {
        return PlaintState.NONE;
    }

    public override bool setJob(string pName)
    {
        return false;
    }

    public override bool IsReadyForDrop(DropType dropType = DropType.FIELD) {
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
        // Only looks up the state. No timer, drop or view is set.
        currentState = GetStateByName(stateName);
    }

    public override void NextState()
    {
    }

    public override bool revert { get; set; }

    public override void stop()
    {
    }

    public override void AttachToParent()
    {
    }

    public override void ChangeViewState(AnimationSituation pSituation)
    {
    }

    #endregion

    public override void OnClick()
    {
    }

    public override void ShowMenu()
    {
        // The mailbox menu only centers the camera on the mailbox.
        IsoCameraMove.SetTarget(transform.position);
    }
}
