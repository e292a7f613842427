/*
 * Runs the placement of a selected entity. Enable starts a pulsing color on its renderers and,
 * when the entity may move, takes input away from Control. LateUpdate then moves it with the
 * cursor, snapping map objects or docking animals into a matching yard, and tints it red while
 * placement is blocked. OnConfirmButton charges any shop price and places the entity.
 * OnCancelButton puts it back where it was, or hands a new entity to DragCancelButton. Both
 * normally end through Disable, which restores materials and Control input.
 */
using Holoville.HOTween;
using UnityEngine;

public class ControlMoveTarget : MonoBehaviour 
{
	public static bool enable = false;
	public static bool move = false;
	public static EntityBase target = null;
	public static bool newEntity = false;
	/// <summary>
	/// Position at the start of the move; cancel returns the entity here.
	/// </summary>
	private static Vector3 oldPosition;

	public Material DefaultSpriteMaterial;

	public static ControlMoveTarget instance = null;

	void Awake()
	{
		instance = this;
	}

	public static void resetSpriteMaterial(GameObject go)
	{
		// Without a default material, sprite materials are left as they are.
		if (instance.DefaultSpriteMaterial == null)
		{
			Debug.LogError("Empty default material!");
			return;
		}
		SpriteRenderer[] renderers = go.GetComponentsInChildren<SpriteRenderer>(true);
		foreach (SpriteRenderer r in renderers)
		{
			r.material = instance.DefaultSpriteMaterial;
		}
	}

	public static bool amIMoving(GameObject toTest)
	{
		// Compares instance IDs; it is false whenever no move is active.
		return target != null && target.gameObject.GetInstanceID() == toTest.GetInstanceID();
	}

	public static bool Enable(bool pIsNew = false)
	{
		newEntity = pIsNew;
		// Stays false unless a target exists and it is movable or new.
		enable = false;
		if (Control.currentTarget != null && Control.currentTargetEntity != null)
		{
			// Cleared so that the collided call below takes effect instead of being skipped as a
			// repeat.
			isCollided = false;
			foreach (Renderer rend in Control.currentTargetEntity.GetComponentsInChildren<Renderer>())
			{
				if (rend.name.Contains("TentInsides"))
				{
					continue;
				}
				// A higher render queue draws the entity after the regular scene.
				rend.material.renderQueue = 7000;
				Color col = new Color(0.7f, 0.7f, 0.7f, 0.8f);
				// Endless yoyo color pulse on the shared material; ResetMaterial kills it.
				HOTween.To(rend.sharedMaterial, 0.7f, new TweenParms().Prop("color", col).Ease(EaseType.Linear).Loops(-1, LoopType.YoyoInverse).Id("pulseColor"));
			}

			// Entities tagged children start out shown as blocked.
			if (Control.currentTargetEntity.tag == "children")
			{
				collided(true);
			}
			target = Control.currentTargetEntity.getMoveTarget();
			EntityBase targetEntity = target.GetComponent<EntityBase>();
			if (targetEntity.movable || newEntity == true)
			{
				// Turning Control off hands all input to this class until Disable.
				Control.enableControl = false;
				oldPosition = target.transform.position;
				enable = true;
			}
			else
			{
				target = null;
			}
		}
		return enable;
	}

	public static void Disable()
	{
		if (Control.currentTargetEntity == null)
		{
			return;
		}
		// Disable restores materials; DisableForButton below does not, and otherwise does the
		// same.
		ResetMaterial();
		Control.instance.ChangeCurrentTarget(null);
		Control.currentTargetEntity = null;
		target = null;
		enable = false;
		Control.enableTargetChange = true;
		Control.Enable();
	}

	public static void DisableForButton()
	{
		if (Control.currentTargetEntity == null)
		{
			return;
		}
		Control.instance.ChangeCurrentTarget(null);
		Control.currentTargetEntity = null;
		target = null;
		enable = false;
		Control.enableTargetChange = true;
		Control.Enable();
	}

	private static void ResetMaterial()
	{
		if (Control.currentTargetEntity == null)
		{
			return;
		}
		foreach (Renderer rend in Control.currentTargetEntity.GetComponentsInChildren<Renderer>())
		{
			if (rend.sharedMaterial != null)
			{
				HOTween.Kill(rend.sharedMaterial);
			}
			else
			{
				continue;
			}
			// Strips the instance suffix so that the original material can be found in the
			// TextureManager and put back.
			string lastMaterialName = rend.sharedMaterial.name.Replace(" (Instance)" , string.Empty);
			if (pumpkin.swf.TextureManager.instance.materials.ContainsKey(lastMaterialName))
			{
				rend.sharedMaterial = pumpkin.swf.TextureManager.instance.materials[lastMaterialName];
			}
		}
		resetSpriteMaterial(Control.currentTargetEntity.gameObject);
	}

	public static void OnConfirmButton()
	{
		if (target == null)
		{
			return;
		}
		target.serialized = null;
		HighlightController.Instance.HideHighlight();
		if (Control.currentTargetEntity != null)
		{
			DragCancelButton.Instance.Reset();
			if (Control.currentTargetEntity.shopItem != null)
			{
				
				if (Control.currentTargetEntity.WhoAmI == EntityTypes.ANIMAL)
				{
					if (Control.currentTargetEntity.myBuildingObject != null)
					{
						EntityYard yard = Control.currentTargetEntity.myBuildingObject.GetComponent<EntityYard>();
						// If the yard's unlocked slots are full but it can still grow, offers a
						// room purchase with confirm as the retry, and pauses the move.
						if (yard.stackSlotAvail <= yard.items.Count && yard.stackSlotAvail < yard.StackSlotMax)
						{
							UIManager.Instance.GetWindow<UINeedResources>().initRoom(Control.currentTargetEntity, yard, ControlMoveTarget.OnConfirmButton);
							enable = false;
							return;
						}
					}
					else 
					{
						// An animal not docked in a yard cannot be placed.
						OnCancelButton();
						return;
					}
				}

				// If the coin payment fails, the resources window offers a retry through confirm
				// and a decline path that destroys the entity.
				if (Control.currentTargetEntity.shopItem.priceVal > 0 && !PlayerItems.RemoveItem("coin", Control.currentTargetEntity.shopItem.priceVal, Control.currentTargetEntity.gameObject, "buy"))
				{
					EntityBase ent = Control.currentTargetEntity;
					UIManager.Instance.GetWindow<UINeedResources>().MainInit(new ItemPrice[] { new ItemPrice("coin", ent.shopItem.priceVal) },
						ControlMoveTarget.OnConfirmButton,
						delegate {
							if (ent != null)
							{
								Entities.DestroyEntity(Control.currentTargetEntity.gameObject);
								GameObject.Destroy(ent);
								ControlMoveTarget.newEntity = false;
							}
						}, true, "NAWINDOW", "RUBY_BUY", "NAWBUTTON");
					enable = false;
					return;
				}
			}

			ResetMaterial();
			Control.currentTargetEntity.Placed();
			newEntity = false;
		}
		Disable();
	}

	public static void OnCancelButton()
	{
		if (!Traning.Active && HighlightController.Instance != null)
		{
			HighlightController.Instance.HideHighlight();
		}
		// A new entity is kept waiting at the cancel button instead of being reverted.
		if (newEntity)
		{			
			DragCancelButton.Instance.Show(Control.currentTargetEntity);
			DisableForButton();
		}
		else
		{
			if (target != null)
			{
				target.transform.position = oldPosition;
				target.AnimateClick();
			}
			Disable();
		}
	}

	private void LateUpdate()
	{
		// Losing the target always ends the move.
		if (target == null)
		{
			enable = false;
		}
		
		if (!enable)
		{
			return;
		}
		
		if (!Traning.Active)
		{
			HighlightController.Instance.ShowHighlight(target);
		}

		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit;
		if (target.WhoAmI == EntityTypes.ANIMAL)
		{
			if (Physics.Raycast(ray, out hit, 100, Control.instance.groundMask)) 
			{
				// Animals hover half a unit above the ground hit.
				target.transform.position = hit.point + Vector3.up / 2;
				GameObject findObj = null;
				EntityYard yard = null;
				findObj = TheMap.GetObjectAtPoint(hit.point + Vector3.up / 2, target.myBuilding);

				if (findObj != null)
				{
					yard = findObj.gameObject.GetComponent<EntityYard>();
					if (yard != null)
					{						
						if (target.myBuildingObject == null || target.myBuildingObject != yard)
						{
							// Docks only into a yard named by myBuilding that has a free slot.
							if (target.myBuilding == yard.name && yard.items.Count < yard.StackSlotMax)
							{
								yard.AnimateClick();
								target.myBuildingObject = yard;
								target.docked = true;
								collided(false);
							}
						}
						// While docked in this yard, the animal stays unblocked; every other case
						// falls through to blocked and undocked.
						if (target.myBuildingObject == yard)
							return;
					}
				}
			}
			collided(true);
			target.myBuildingObject = null;
			target.docked = false;
		}
		else if (target.mapObject != null && Physics.Raycast(ray, out hit, 100, Control.instance.groundMask) && Input.GetMouseButton(0) && GUIUtility.hotControl == 0)
		{
			target.mapObject.Normalize(hit.point, 2);
			// Shown as blocked when the map object cannot be left at the snapped spot.
			collided(!target.mapObject.CanLeaveThere);
		}
	}

	/// <summary>
	/// Applies the same yard test as LateUpdate at the animal's current position; it needs target
	/// to be set.
	/// </summary>
	public bool CanPlaceAnimal()
	{
		if (target.WhoAmI == EntityTypes.ANIMAL)
		{
			GameObject findObj = TheMap.GetObjectAtPoint(target.transform.position, target.myBuilding);
			if (findObj != null)
			{
				EntityYard yard = findObj.gameObject.GetComponent<EntityYard>();
				if (yard != null)
				{
					if (target.myBuilding == yard.name && yard.items.Count < yard.StackSlotMax)
					{
						return true;
					}
				}
			}
		}
		return false;
	}

	private static bool isCollided = false;

	public static void collided(bool pCollided)
	{
		if (Control.currentTargetEntity == null ||
		    Control.currentTarget == null)
		{
			return;
		}

		// Repeated calls with the same value return early, so the tweens are not restarted every
		// frame.
		if (pCollided == isCollided)
		{
			return;
		}
		isCollided = pCollided;
		Color col;
		if (isCollided)
		{
			col = new Color(1f, 0.4f, 0.4f, 0.5f);
		}
		else
		{
			col = new Color(0.7f, 0.7f, 0.7f, 0.5f);
		}
		
		Renderer[] rendArr = Control.currentTarget.GetComponentsInChildren<Renderer>();
		foreach (Renderer rend in rendArr)
		{
			if (rend.sharedMaterial == null ||
			    rend.name.Contains("TentInsides"))
			{
				continue;
			}

			// Instanced materials already have a pulse tween, so it is re-aimed at the new color;
			// other materials get a new tween.
			if (rend.sharedMaterial.name.IndexOf(" (Instance)") >= 0)
			{
				rend.sharedMaterial.color = isCollided ? new Color(1f, 0.7f, 0.7f, 1f) : Color.white;
				
				System.Collections.Generic.List<Tweener> tweeners = HOTween.GetTweenersByTarget(rend.sharedMaterial, false);
				if (tweeners.Count > 0)
				{
					tweeners[0].ResetAndChangeParms(TweenType.To, 0.7f,
					                                new TweenParms()
					         .Prop("color", col).Loops(-1, LoopType.YoyoInverse).Ease(EaseType.Linear)
					                                );
				}
			}
			else
			{
				if (rend.material != null)
				{
					rend.material.renderQueue = 7000;
				}

				rend.sharedMaterial.color = isCollided ? new Color(1f, 0.7f, 0.7f, 1f) : Color.white;
				HOTween.To(rend.sharedMaterial, 0.7f, new TweenParms().Prop("color", col).Ease(EaseType.Linear).Loops(-1, LoopType.YoyoInverse).Id("pulseColor"));									
			}
		}
	}
}
