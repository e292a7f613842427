/*
 * Pools item cells cloned from a prefab under this transform. RefreshList, GetItem and getElement
 * activate existing entries or instantiate new ones, and each new item's index equals its position
 * in entries.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIItemsList : MonoBehaviour
{
    public List<UIItems> entries = new List<UIItems>();

    [SerializeField]
    private Transform   prefab;
    public LayoutGroup   grid;

    public UIItems this[int index] { get { return entries[index]; } }

    public int count { get { return entries.Count; } }

    void    Awake()
    {
        // A template that sits as a child of this list is hidden so it doesn't show as a row.
        if (prefab != null && prefab.transform.parent == transform) prefab.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows the first amount entries and hides the rest, then creates any that are missing. For
    /// example, with 3 entries and amount 5, all 3 are shown and 2 more are added.
    /// </summary>
    public void RefreshList(int amount) {
		ActivateAvailableObjects(amount);

        if (entries.Count < amount)
        {
            int counter = amount - entries.Count;
            for (int i = 0; i < counter; i++)
            {
                AddItemObject();
            }
		}
    }

    public void RestoreOrder() {
        for (int index = 0; index < entries.Count; ++index) {
            entries[index].transform.SetSiblingIndex(index);
        }
    }

	/// <summary>
	/// amount is clamped to entries.Count; entries before it are activated and the rest
	/// deactivated.
	/// </summary>
	private void ActivateAvailableObjects(int amount) {
		if (entries.Count < amount)
			amount = entries.Count;

		for (int i = 0; i < amount; ++i) {
			entries[i].gameObject.SetActive(true);
		}

		for (int i = amount; i < entries.Count; ++i) {
			entries[i].gameObject.SetActive(false);
		}
	}

	private UIItems AddItemObject(bool gameObjActive = true) {	
		Transform newObj= Object.Instantiate(prefab);
		newObj.SetParent(transform);
		newObj.localScale			= Vector3.one;
		newObj.localPosition		= Vector3.zero;
		newObj.localRotation		= Quaternion.identity;

		var item = newObj.gameObject.GetComponent<UIItems>();
        item.index = entries.Count;
		item.gameObject.SetActive(gameObjActive);
		entries.Add(item);	

		return item;	
	}

	public UIItems GetItem() {
		// Reuses the first entry not active in the hierarchy, otherwise adds a new one.
		UIItems item = entries.Find(e => !e.gameObject.activeInHierarchy);
		if (item == null) {
			item = AddItemObject();
		} else {
			item.gameObject.SetActive(true);
		}
		return item;
	}

    /// <summary>
    /// No bounds check here. getElement adds a new entry when pNo is past the end, and that entry
    /// goes at the end of the list, not at pNo.
    /// </summary>
    public UIItems getHiddenElement(int pNo, bool gameObjActive = true) {	
		var item = entries[pNo];		
		item.gameObject.SetActive(gameObjActive);
		return item;
	}

    public UIItems getElement(int pNo, bool gameObjActive = true) {
		if (entries.Count > pNo) {
			return getHiddenElement(pNo, gameObjActive);
		} else {
            return AddItemObject(gameObjActive);
		}
	}

    public void Clear(int amount = 0) {
        ActivateAvailableObjects(amount <= entries.Count ? amount : entries.Count);
    }
}
