/*
 * The player's home building. It restores its parameters from the static SerializedData string on
 * launch, parents itself under the player entities root, and shows a medal badge for the best
 * achievement level. Clicking it opens the achievement window once the player reaches the level
 * needed. Most EntityBase operations, including Show, Hide, stop and revert, throw
 * NotSupportedException, so callers must not treat it as a general entity.
 */
using UnityEngine;
using Mimenia.SDK.Achievements;

public class EntityHome : EntityBase {
    #region Data variables

    /// <summary> Here store string from "Property manager"
    /// </summary>
    public static string SerializedData;

    #endregion

    #region Design variables

    /// <summary>medal object
    /// </summary>
    public SpriteRenderer Medal;

    /// <summary>quest bage object
    /// </summary>
    public GameObject Bage;

    #endregion

    /// <summary>
    /// Set by the first home that launches. Later instances do not replace it.
    /// </summary>
    public static EntityHome Instance;

    /// <summary>
    /// Indexed by achievement level, so NotifyAchievement expects levels 0 to 2.
    /// </summary>
    private string[] medals = new[] { "greenMedal", "blueMedal", "redMedal" };

    public override JSONObject Serialize() {
        return base.Serialize();
    }

    public override void LoadParameters(JSONObject data) {
        // After loading, the home is attached to its parent before its map footprint is
        // normalized.
        base.LoadParameters(data);
        AttachToParent();

        mapObject.normalize();
    }


    #region entityBase

    public override void launch(bool forcibly = false) {
        if (Instance == null) {
            Instance = this;
        }

        // When saved data exists, LoadParameters normalizes the map object itself. Otherwise
        // normalization is done here directly.
        if (!string.IsNullOrEmpty(SerializedData)) {
            LoadParameters(new JSONObject(SerializedData));
        }
        else {
            mapObject.normalize();
        }

        AttachToParent();
    }

    public void NotifyAchievement(int bestAchievementLevel) {
        // The badge is shown only on the player's own farm. Any level of -1 or less hides it.
        if (bestAchievementLevel > -1 && Profile.MyFarm) {
            Bage.SetActive(true);
            Medal.sprite = Sprites.GetSpriteByName(medals[bestAchievementLevel]);
        }
        else {
            Bage.SetActive(false);
        }
    }

    public override PlaintState ActionState() {
        throw new System.NotSupportedException();
    }

    public override bool setJob(string pName) {
        throw new System.NotSupportedException();
    }

    public override bool IsReadyForDrop(DropType dropType = DropType.NONE) {
        throw new System.NotSupportedException();
    }

    public override void harvest() {
        throw new System.NotSupportedException();
    }

    public override int boostPrice() {
        throw new System.NotSupportedException();
    }

    public override void boost() {
        throw new System.NotSupportedException();
    }

    public override void NextState() {
        throw new System.NotSupportedException();
    }

    public override void ChangeState(string stateName) {
        throw new System.NotSupportedException();
    }

    public override void stop() {
        throw new System.NotSupportedException();
    }

    public override void AttachToParent() {
        // An existing parent is kept. Only an unparented home is moved under the player entities
        // root.
        if (myTrans.parent == null) {
            myTrans.parent = PlayerEntities.instance.gameObject.transform;
        }
    }

    public override void ChangeViewState(AnimationSituation pSituation) {
        throw new System.NotSupportedException();
    }

    public override void Show() {
        throw new System.NotSupportedException();
    }

    public override void Hide() {
        throw new System.NotSupportedException();
    }

    public override void ShowMenu() {
        throw new System.NotSupportedException();
    }

    public override bool revert {
        get { throw new System.NotSupportedException(); }
        set { throw new System.NotSupportedException(); }
    }

    #endregion


    #region Unity methods

    private void Start() {
        launch();
    }

    #endregion


    #region User interaction

    public override void OnClick() {
        if (Player.instance.level >= AchievementManager.Instance.AppearLevel) {
            UIManager.Instance.OpenWindow<UIAchievement>();
        }
        else {
            // Below the required level, the only response is floating text that shows the level
            // needed.
            SoaringText.instance.Show(AchievementManager.Instance.AppearLevel);
        }
    }

    #endregion
}
