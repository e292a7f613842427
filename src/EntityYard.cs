/*
 * Manages a yard that holds EntityAnimal children of the single kind named by itemName, up to
 * StackSlotMax of them. added attaches an animal and shares the yard's FixPather with it, canAdd
 * checks the kind and the free room, and both click searches walk the items list. A click centres
 * the camera and opens the menu of the animal picked by getNearest, or the shop page when the yard
 * is empty. getElementAtPoint finds an animal in a given action state near the mouse ray hit.
 * Awake disables the yard collider, and those raycasts enable it again.
 */
using UnityEngine;
using System.Collections.Generic;

public class EntityYard : EntityBase
{
    [System.NonSerialized]
    public Positioner[] places;
    /// <summary>
    /// Runtime-only list, filled by added and kept out of Unity serialization.
    /// </summary>
    [System.NonSerialized]
    public List<EntityAnimal> items = new List<EntityAnimal>();
    
    public string itemName;
    public LayerMask collisionMask;
    public string ChildsShopPage = "ANIMAL";
    public float MoveSpeed = 1.0f;
    public float ActivateDistance = 0.25f;
    public Collider myCollider;
    
    public FixPather pather;

    protected override void Awake()
    {
        base.Awake();

        // The collider starts off and is switched on by getNearest or getElementAtPoint when they
        // raycast.
        myCollider.enabled = false;
    }

    void Start()
    {
    }
    
    public override void launch (bool forcibly=false)
    {
    }
    
    public override void stop()
    {
        // Clears the launch flag and the current state and situation; LoadParameters calls this
        // before loading.
        launched = false;
        currentState = null;
        currentSituation = null;
    }
    
    public override void AttachToParent()
    {
        // Parents the yard under PlayerEntities only when it has no parent yet.
        if(myTrans.parent == null)
	        myTrans.parent = PlayerEntities.instance.gameObject.transform;
    }

    public override void LoadParameters(JSONObject data)
    {
        // Order: clear runtime state, load the base data, attach to a parent, then read slotAvail,
        // whose numeric value is truncated to int.
        stop();
        base.LoadParameters(data);
        AttachToParent();
        if (data.HasField("slotAvail"))
            stackSlotAvail = (int)data.GetField("slotAvail").n;
    }
    
    public override JSONObject Serialize()
    {
        // Returns null when shopItem's name equals this object's name, so that instance is not
        // saved; otherwise it adds slotAvail to the base data.
        if(shopItem != null && shopItem.name == name)
            return null;
        
        JSONObject data = base.Serialize();
        data.AddField("slotAvail", stackSlotAvail);
        return data;
    }
    
    public override bool revert
    {
        get;
        set;
    }
    
    public override bool setJob(string pName)
    { return false;  }
    
    public override int boostPrice()
    {
        return 0;
    }
    
    public override void boost()
    {
    }
    
    public override void ChangeState (string stateName)
    {}
    
    public override PlaintState ActionState()
    { return PlaintState.NONE; }
    
    public override void NextState()
    {
    }
    
    public static SituationView getSituation(EntityStateType state, string pName, AnimationSituation pSit = AnimationSituation.NONE, SituationView cs = null)
    {
        return null;
    }

    public override bool IsReadyForDrop(DropType dropType = DropType.FIELD)
    {
        return false;
    }

    public override void harvest()
    { }
    
    #region View
    public override void Show()
    {
        if(texturedObject != null && !texturedObject.activeSelf)
        {
            texturedObject.SetActive(true);
        }
    }
    
    public override void Hide()
    {
        if(texturedObject != null && texturedObject.activeSelf)
        {
            texturedObject.SetActive(false);
        }
    }
    
    public override void ChangeViewState(AnimationSituation pSituation)
    {
    }
    #endregion
    
    public override void Placed()
    {
        base.Placed();
    }
    
    /// <summary>
    /// Finds the closest animal of the yard and shows its menu, otherwise opens the shop
    /// </summary>
    public override void OnClick()
    {
        // With animals present, the picked animal becomes the control target and gets both
        // ShowMenu and OnClick; if nothing is picked, the click ends after the camera move.
        IsoCameraMove.SetTarget(mapObject.ObjectWorldCenter);
        if (items.Count > 0)
        {
            var nearest = getNearest();
            if (nearest == null)
                return;
            Control.instance.ChangeCurrentTarget(nearest.gameObject);
            nearest.ShowMenu();
            nearest.OnClick();
        }
        else
        {
            UIShop.instance.Show(ChildsShopPage);
        }
    }

    public override void ShowMenu()
    {
        OnClick();
    }
    
    /// <summary>
    /// Получить ближайшую точку
    /// </summary>
    /// <returns>
    /// A <see cref="EntityBase"/>
    /// </returns>
    private EntityBase getNearest()
    {
        // Casts the mouse ray against collisionMask and falls back to the ground mask. The first
        // animal is taken, a smaller time left replaces it while the best time is still positive,
        // and once an animal is ready, closer ready ones win. Example: A (300 s, 2 units), B (-10
        // s, 5), C (-20 s, 1): A is taken first, B beats 300, and C beats B on distance, so C is
        // returned.
        myCollider.enabled = true;
        
        Ray  ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit  hit;
        EntityBase  result = null;
        float       bestDist = float.MaxValue;
        long        bestTimeLeft = long.MaxValue;
        
        if( Physics.Raycast( ray, out hit, 100, collisionMask ) ||
            Physics.Raycast( ray, out hit, 100, Control.instance.groundMask ) )
        {
            if(items == null)
                return null;
            
            foreach(EntityAnimal item in items)
            {
                if(item == null)
                    continue;

                long itemTimeLeft = item.currentTimer - Clocks.time;
                
                float curDist = Vector3.Magnitude(hit.point - item.transform.position);
                
                if( result == null || 
                    (bestTimeLeft > 0 && itemTimeLeft < bestTimeLeft) || 
                    (itemTimeLeft <= 0 && curDist < bestDist) )
                {
                    bestDist = curDist;
                    bestTimeLeft = itemTimeLeft;
                    result = item;
                }
            }
        }
        
        return result;
    }

    /// <summary>
    /// pPoint is not used; the ray comes from the mouse. A hit collider other than the yard's own
    /// whose layer bit equals the whole mask value is disabled. The first animal in the pState
    /// action state within ActivateDistance of the hit (0.25 by default) is returned.
    /// </summary>
    public override EntityBase getElementAtPoint (Vector3 pPoint, PlaintState pState)
    {
        if(!myCollider.enabled)
            myCollider.enabled = true;
        
        Ray  ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit  hit;

        if (Physics.Raycast(ray, out hit, 100, collisionMask))
        {
            int layerBit = (1 << hit.collider.gameObject.layer);
            
            if (hit.collider != myCollider && layerBit == collisionMask.value)
                hit.collider.enabled = false;

            if (items == null)
                return null;
            
            foreach(EntityAnimal item in items)
            {
                if(item != null && item.ActionState() == pState)
                {
                    float dist  = Vector3.Magnitude(hit.point - item.transform.position);
                    
                    if(dist < ActivateDistance)
                        return item;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Requires the matching kind and free room. Example: with StackSlotMax 3 and three items
    /// already present it returns false.
    /// </summary>
    public bool canAdd(string pName)
    {
        
        if(pName != itemName)
            return false;
        
        if(StackSlotMax <= items.Count)
            return false;
        
        return true;
    }
    
    /// <summary>
    /// Добавить в этот объект
    /// </summary>
    /// <param name="es">
    /// A <see cref="EntityAnimal"/>
    /// </param>
    public void added(EntityAnimal es)
    {
        // Reparents the animal under the yard and links the yard's pather into its own; a missing
        // pather on either side is only logged. Duplicates are not added twice. The animal then
        // becomes immovable, records the yard's ID and gets a random facing.
        es.transform.parent = transform;
        
        if (pather == null)
            Debug.LogError(name + " have empty pather!");
        else
            if (es.pather == null)
                Debug.LogError(es.name + " have empty pather!");
            else
            es.pather.pather = pather;

        if(!items.Contains(es))
            items.Add(es);
        es.movable = false;
        
        es.parentID = ID;
        es.revert = Random.value > 0.5f;
    }
}
