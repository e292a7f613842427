/*
 * Shows one cancel button above the entity being placed. Clicking it, opening any window or
 * starting a new shop drag destroys that entity. Show first clears any earlier target through
 * DeleteEntity, then subscribes again, so handlers are never doubled. Reset hides the button
 * without destroying the entity.
 */
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Events;

public class DragCancelButton:MonoBehaviour {

    public static DragCancelButton Instance;
    public Transform ButtonGameObject;
    public Button CancelButton;
    public static EntityBase currentTarget;

    private void Start()
    {
        Instance = this;
        Enabled(false);
    }

    /// <summary>
    /// Starts true so that the Enabled(false) call in Start passes the change check and really
    /// hides the button.
    /// </summary>
    private bool mEnabled = true;
    public bool isEnabled
    {
        get
        {
            return mEnabled;
        }
    }

    public void Enabled(bool flag)
    {
        if (flag != mEnabled)
        {
            mEnabled = flag;
            ButtonGameObject.gameObject.SetActive(flag);
            // Moves the button back under this object so it is not destroyed together with a
            // former target.
            if (!flag)
                ButtonGameObject.SetParent(transform);
        }
    }
  

    public void Show(EntityBase currentTargetEntity)
    {
        if (currentTargetEntity == null)
            return;
        // Destroys any previous target and removes the listeners before new ones are added.
        DeleteEntity();
        UIManager.OnWindowOpened += UiManagerOnOnWindowOpened;
        UIShopItem.onStartDrag += DeleteEntity;
        currentTarget = currentTargetEntity;
        CancelButton.onClick.AddListener(DeleteEntity);
        Enabled(true);
        ButtonGameObject.SetParent(currentTargetEntity.transform);
        ButtonGameObject.localScale = Vector3.one;
        // Lifts the button by half the y of Gaborites, or by one unit when there is no mapObject.
        ButtonGameObject.localPosition = currentTargetEntity.mapObject == null ? Vector3.up : Vector3.up * currentTargetEntity.mapObject.Gaborites.y/2;
    }

    private void UiManagerOnOnWindowOpened(WindowBase windowBase)
    {
        DeleteEntity();
    }

    public void Reset()
    {
        UIManager.OnWindowOpened -= UiManagerOnOnWindowOpened;
        UIShopItem.onStartDrag -= DeleteEntity;
        CancelButton.onClick.RemoveAllListeners();
        Enabled(false);
        currentTarget = null;
    }

    void DeleteEntity()
    {
        // Unsubscribes even when there is no target, so a stale event can never act twice.
        UIManager.OnWindowOpened -= UiManagerOnOnWindowOpened;
        UIShopItem.onStartDrag -= DeleteEntity;
        if (currentTarget == null)
            return;
        CancelButton.onClick.RemoveAllListeners();
        Enabled(false);
        Entities.DestroyEntity(currentTarget.gameObject);
        currentTarget = null;
    }
}
