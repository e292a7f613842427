/*
 * A casino building entity that keeps one shared instance, a free-game cooldown and a first-game
 * flag. launch sets the static instance on its first call and picks the default state. The static
 * IsFreeGame and GetGameObject read through that instance, so a casino must have been launched
 * before they are used. Serialize and LoadParameters carry the cooldown, the state and the flag
 * through a JSONObject, and Show uses IsFreeGame to switch the free-spin label on or off.
 */
using UnityEngine;

public class EntityCasino : EntityBase
{
    /// <summary>
    /// Cooldown length in Clocks.time units, added to the current time when a free game is used up.
    /// </summary>
    private const long _FREE_GAME_TIMER = 84400;
    static private bool isFirstGame = true;
    static public bool IsFirstGame
    {
        get { return isFirstGame; }
        set { isFirstGame = value; }
    }
    public static EntityCasino instance = null;
    long _nextFreeGameTime;
    /// <summary>
    /// Reads true once the clock has reached the stored next-free time and the player's level meets
    /// the state's PlayerLevel. Writing false starts a new cooldown; writing true only logs a
    /// message and changes nothing.
    /// </summary>
    public static bool IsFreeGame 
    { 
        get 
        {
            if (Clocks.time >= instance._nextFreeGameTime && instance.isAvailable())
            {
                return true;
            }
            else
            {
                return false;
            }  
        }
        set 
        {
            if (value == false)
            {
                instance._nextFreeGameTime = Clocks.time + _FREE_GAME_TIMER;
            }
            else
            {
                Debug.Log("Depricated to set true IsFreeGame");
            }
        }
    }
    public GameObject freeSpinLabel;
    public static GameObject GetGameObject()
    {
        return instance.gameObject;
    }

    protected override void Awake()
    {
        base.Awake();
        WhoAmI = EntityTypes.BUILDING;
    }

    public override void Show()
    {
        if (texturedObject != null && !texturedObject.activeSelf)
        {
            texturedObject.SetActive(true);
        }
        if (IsFreeGame)
        {
            freeSpinLabel.gameObject.SetActive(true);
        }
        else
        {
            freeSpinLabel.gameObject.SetActive(false);
        }
    }
    public override void Hide()
    {
        if (texturedObject != null && texturedObject.activeSelf)
        {
            texturedObject.SetActive(false);
        }
        freeSpinLabel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Saved values are strings. An empty nextFreeGameTime keeps the current cooldown, and the mere
    /// presence of IsFirstGame sets the flag, which matches Serialize writing that field only while
    /// the flag is true.
    /// </summary>
    public override void LoadParameters(JSONObject data)
    {
        stop();
        if (data.HasField("state"))
        {
            ChangeState(data.GetField("state").str);
            currentSituation = null;
        }
        if (data.HasField("nextFreeGameTime") && data.GetField("nextFreeGameTime").str != string.Empty)
        {
            _nextFreeGameTime = long.Parse(data.GetField("nextFreeGameTime").str);
        }
        if (data.HasField("IsFirstGame"))
        {
            isFirstGame = true;
        }
        else
        {
            isFirstGame = false;
        }
    }
    public override JSONObject Serialize()
    {
        var data = base.Serialize();
        data.AddField("nextFreeGameTime", _nextFreeGameTime.ToString());
        if (isFirstGame)
        {
            data.AddField("IsFirstGame", "1");
        }
        if (currentState != null)
        {
            data.AddField("state", currentState.name);
        }
        return data;
    }

    void Start()
    {
        launch(false);
    }

    public override void launch(bool forcibly = false)
    {
        // Only the first casino to launch becomes the shared instance; later ones leave the
        // existing one in place.
        if (instance == null)
        {
            instance = this;
        }
        if (currentState == null || currentState.name == string.Empty)
        {
            ChangeState(defaultState);
        }
        Show();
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
        // Plays the first view of the first situation of the new state. An unknown state name
        // leaves currentState null, and nothing is played.
        currentState = GetStateByName(stateName);
        if (currentState != null)
        {
            PercentView v = currentState.situations[0].views[0];
            if (v != null)
            {
                playAnimation(v, 0, false);
            }
        }
    }

    public override void NextState()
    { }
    public override bool revert { get; set; }
    public override void stop()
    { }
    public override void AttachToParent()
    { }
    public override void ChangeViewState(AnimationSituation pSituation)
    { }
    public override void OnClick()
    {
        if (currentState == null)
        {
            return;
        }
        // Below the required level, only the required level is shown as floating text; otherwise
        // the menu path runs. The camera is centred on the casino either way.
        if(!instance.isAvailable())
        {
            SoaringText.instance.Show(currentState.PlayerLevel);
        }
        else
        {
            ShowMenu();
        }
        IsoCameraMove.SetTarget(transform.position);
    }

    bool isAvailable()
    {
        // Reads currentState, so the result only means something once a state has been set.
        return currentState.PlayerLevel <= Player.instance.level;
    }

    public override void ShowMenu()
    {
        IsoCameraMove.SetTarget(transform.position);
    }
}
