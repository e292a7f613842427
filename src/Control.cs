/*
 * Turns mouse and touch input into camera panning, taps on map objects and a long press that picks
 * an object up for moving, then routes the chosen target to its menu. Update runs every frame. It
 * adds up cursor travel since the press to tell a drag from a click, and on the player's own farm
 * it times a press held in one place. Once that hold runs out, it hands the object under the
 * cursor to ControlMoveTarget. The selection lives in static fields (currentTarget,
 * currentTargetEntity, enableControl) that ControlMoveTarget reads and writes. Awake must run
 * before the static Enable, Disable and Show...Menu methods, because they reach the scene through
 * instance and zoom.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Control : MonoBehaviour
{
	/// <summary>
	/// Length, in seconds, of the progress-bar phase of a long press.
	/// </summary>
	private const float waitForMove = 0.6f;
	/// <summary>
	/// Hold time before the progress bar appears.
	/// </summary>
	private const float waitBeforeProgress = 0.3f;
	/// <summary>
	/// The long press fires once the timer passes 0.9; the timer starts at 0.1, so this takes about
	/// 0.8 seconds of real holding.
	/// </summary>
	private const float totalWaitForMove = waitForMove + waitBeforeProgress;

	public LayerMask childClickableMask;
	public LayerMask clickableMask;
	public LayerMask groundMask;
	public LayerMask moveMask;
	public LayerMask catchMask;

	/// <summary>
	/// Shared selection and input state, read and written by ControlMoveTarget and the menu code.
	/// </summary>
	public static GameObject character;
	public static CharacterControl characterManager;
	public static bool enableControl = false;
	public static GameObject currentTarget = null;
	public static EntityBase currentTargetEntity = null;
	public static Control instance = null;
	public static IsoCameraZoom zoom;
	public static bool enableTargetChange = true;

	private bool mouseButtonDown = false;
	/// <summary>
	/// Cursor travel since the press, summed as x plus y distance; 255 is used as a marker that
	/// sits above maxClickDistance, so a release after it is not treated as a click.
	/// </summary>
	private float movement = 0f;
	private Vector3 exMousePosition;
	public static int maxClickDistance = 40;

	[System.NonSerialized]
	public bool menuOpened = false;

	public UISeedItem activeItem = null;
	
	/// <summary>
	/// Long-press timer in seconds; any negative value means no press is being timed.
	/// </summary>
	private float fWaitForMove = -1f;

	public static bool GUIClick;
	public static bool flag;

	void Awake()
	{
		instance = this;
		zoom = Camera.main.GetComponent<IsoCameraZoom>();

		// Subscribes camAtPos to the camera's arrival event.
		IsoCameraMove.cameraAtPosition += camAtPos;
	}

	public static void Enable()
	{
		if (Traning.IsEnabled(EnableAction.CONTROL, string.Empty))
		{
			// Input and zoom come back on only when no window is open; Enable also clears every
			// press-tracking field so that a stale press cannot finish after a menu closes.
			zoom.enabled = enableControl = !instance.anyWindowOpened(true);
			instance.mouseButtonDown = false;
			instance.fWaitForMove = -1f;
			instance.exMousePosition = Input.mousePosition;
			instance.movement = 0f;
		}
	}

	public static void Disable()
	{
		zoom.enabled = enableControl = false;
	}

	void OnApplicationQuit()
	{
		if (Profile.loaded)
		{
			Profile.instance.SaveNow(true, false);
		}
	}

	void OnApplicationPause(bool pauseStatus)
	{
		if (Profile.loaded)
		{
			if (pauseStatus)
			{
				Profile.instance.SaveNow(true, false);
			}
			else
			{
				GUID.instance.showDailyBonusWindow();
			}
		}
	}

	void Update()
	{
		// Nothing is processed while the game view is hidden.
		if (!Game.Show)
		{
			return;
		}

		// Quit game
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			// Escape first closes open windows; only when none are open does it save and offer to
			// quit. During the tutorial it does neither.
			if (anyWindowOpened(false) && !Traning.Active)
			{
				UIManager.Instance.CloseAllWindows(false);
			}
			else if (!Traning.Active)
			{
				Profile.instance.SaveNow(true, false);
				UIManager.Instance.OpenWindow<UIQuitGame>();
			}
		}

		// While a seed item is held, the rest of the input handling is skipped, and Drag acts on
		// the item instead.
		if (activeItem != null)
			return;

		// Releasing the button while an object is being moved ends the move: a collided position
		// cancels it, a free position confirms it.
		if (Input.GetMouseButtonUp(0) && currentTargetEntity != null && ControlMoveTarget.enable)
		{
			if (currentTargetEntity.collided())
			{
				ControlMoveTarget.OnCancelButton();
			}
			else
			{
				ControlMoveTarget.OnConfirmButton();
			}
			return;
		}

		// A second finger (pinch zoom) drops the current press and marks it as moved, so lifting
		// the fingers does not count as a tap.
		if (Input.touchCount > 1)
		{
			mouseButtonDown = false;
			exMousePosition = Input.mousePosition;
			movement = 255f;
			fWaitForMove = -1f;
		}

		// With control disabled, for example during a move, a press near the pending new entity
		// picks it up again, and a release still looks up a target, which then has to pass the
		// tutorial check in GetCurrentTarget.
		if (!enableControl)
		{
			GUIClick = false;

			if (Input.GetMouseButtonDown(0) && DragCancelButton.currentTarget != null && IsCurrentNewEntity())
			{
				fWaitForMove = -1f;
				movement = 255f;
				mouseButtonDown = false;
				closeAllInterfaces();
			}

			if (Input.GetMouseButtonUp(0) && !FlowersProcessor.hit())
			{
				GetCurrentTarget(true, false);
			}
			return;
		}

		// Если модальный контрол, то генерация событий не работает
		if (GUIUtility.hotControl != 0)
		{
			return;
		}
		
		// Если мышка нажата, то запоминаем позицию первого касания. И если при этом меню не открыто, 
		// то запускаем таймер и определяем придержали мы мышку в одной точке или нет.
		if (Input.GetMouseButtonDown(0))
		{
			exMousePosition = Input.mousePosition;
			mouseButtonDown = true;
			if (!menuOpened)
			{
				fWaitForMove = 0.1f;
			}
			SoaringText.instance.Hide();
		}
		
		// Если же мышка нажата, то считаем смещение курсора от нажатия до настоящего момента
		// - Если смещение
		//		- значительное, то двигаем камер
		//		- данных о значительном смещении нет - останавливает таймер и устанавливаем признак,
		//			он запрещает перемещать камеру
		if (mouseButtonDown)
		{
			// Adds this frame's x and y travel. For example, 30 px right and then 15 px up gives
			// 45, which is over 40, so the camera starts panning.
			movement += Mathf.Abs(exMousePosition.x - Input.mousePosition.x) + Mathf.Abs(exMousePosition.y - Input.mousePosition.y);
			if (movement > maxClickDistance && !menuOpened && !GUIClick)
			{
				// Pans only by this frame's delta, because exMousePosition is updated right after.
				IsoCameraMove.instance.MoveBy(exMousePosition.x - Input.mousePosition.x, exMousePosition.y - Input.mousePosition.y);
				fWaitForMove = -1;
			}
			exMousePosition = Input.mousePosition;
		}
		// Long press is timed only on the player's own farm.
		if (Profile.MyFarm)
		{
			if (fWaitForMove > 0)
			{
				if (!GUIClick)
				{
					// A press on the spot of the pending new entity selects it at once instead of
					// waiting out the timer.
					if (DragCancelButton.currentTarget != null && IsCurrentNewEntity())
					{
						fWaitForMove = -1f;
						movement = 255f;
						mouseButtonDown = false;
						closeAllInterfaces();
					}
					else
					{
						fWaitForMove += Time.deltaTime;
					}
				}

				// At about 0.9 the press counts as a long press; the state is reset first, so the
				// next frames do not fire it again, and then the target is looked up in moving
				// mode.
				if (fWaitForMove > totalWaitForMove)
				{
					fWaitForMove = -1;
					DragRotateBar.instance.HideArrows();
					movement = 255f;
					mouseButtonDown = false;
					closeAllInterfaces();
					GetCurrentTarget(false, true);
				}
				else if (fWaitForMove > waitBeforeProgress)
				{
					if (DragRotateBar.instance.isEnabled)
					{
						// Progress runs from 0 to 1 over waitForMove; at a timer value of 0.6 it
						// is (0.6 - 0.3) / 0.6 = 0.5.
						DragRotateBar.instance.progress = (fWaitForMove - waitBeforeProgress) / waitForMove;
					}
					else 
					{
						DragRotateBar.instance.Enabled(true);
						DragRotateBar.instance.SetCoord(Input.mousePosition);
					}
				}
			}
			else
			{
				DragRotateBar.instance.Enabled(false);
			}
		}
		
		// Если кнопка не нажата
		//	- Если до этого была нажата
		//		- Если смещения не значительное и нет признака, что было нажатие прока
		//			- Если открыто окно, то закрываем
		//			- Иначе определяем и вычисляем текущий объект под мышкой
		//		- Сбрасываем таймер и устанавливаем признак нажатия
		if (Input.GetMouseButtonUp(0))
		{
			if (mouseButtonDown)
			{
				// A release counts as a click only with less than 40 px of total travel, no GUI
				// hit and no flower hit. It closes open windows if there are any, and otherwise
				// selects the object.
				if (movement < maxClickDistance && !GUIClick && !FlowersProcessor.hit())
				{
					if (anyWindowOpened(false))
					{
						closeAllInterfaces();
					}
					else
					{
						GetCurrentTarget(true, false);
					}
				}
				fWaitForMove = -1f;
				mouseButtonDown = false;
				movement = 0f;
			}
			GUIClick = false;
		}

	}

	/// <summary>
	/// Applies the held seed item to the field under the cursor. An empty field matching the item's
	/// state gets planted. A ready field gets harvested if it shows the item's icon and is ready to
	/// drop, or if it is dead and its next state is the item's crop.
	/// </summary>
	public void Drag()
	{
		if (currentTargetEntity != null && currentTargetEntity.WhoAmI == EntityTypes.FACTORY)
		{
			return;
		}

		if (activeItem == null)
		{
			return;
		}
				
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit, 100, groundMask)) 
		{
			GameObject findObj = null;
			EntityBase entity = null;
			// The ground hit is mapped to a map object, then narrowed to the sub-element that
			// matches the item's state.
			findObj = TheMap.GetObjectAtPoint(hit.point, string.Empty);

			if (findObj != null)
			{
				entity = findObj.gameObject.GetComponent<EntityBase>();
				if (entity != null)
				{
					entity = entity.getElementAtPoint(hit.point, activeItem.UseInState);
				}
			}
			
			if (entity != null)
			{
				// An item only works on the entity type it is meant for.
				if (entity.WhoAmI != activeItem.WhoItem)
				{
					return;
				}
				PlaintState state = entity.ActionState();
				if (state == PlaintState.EMPTY && activeItem.UseInState == state)
				{
					entity.setJob(activeItem.SowName);
					Traning.changeState(EnableAction.ENTITY_PLANT, null);
				}
				else if (state == PlaintState.READY && activeItem.UseInState == state && activeItem.image != null && entity.checkIcon(activeItem.image.sprite.name))
				{
					if (entity.IsReadyForDrop(DropType.FIELD))
					{
						entity.harvest();
					}
					else if (entity.currentState.name == "dead" && entity.currentState.nextState == activeItem.SowName)
					{
						entity.harvest();
					}
					else
					{
						return;
					}
				}
			}
		}
	}

	/// <summary>
	/// With a factory selected, starts the held item's job on it and resets the press state.
	/// Otherwise it clears the selection, unless the tutorial takes the leave action for itself.
	/// </summary>
	public void leaveMenu()
	{
		if (currentTargetEntity != null && currentTargetEntity.WhoAmI == EntityTypes.FACTORY)
		{
			if (activeItem != null && activeItem.MyItem != null)
			{
				EntityBase entity = activeItem.MyItem.GetComponent<EntityBase>();
				if (entity != null)
				{
					entity.setJob(activeItem.SowName);
					Traning.changeState(EnableAction.MENU_LEAVE_ACTIVE, null);
				}
			}
			fWaitForMove = -1f;
			mouseButtonDown = false;
			movement = 0f;
			return;
		}
		else
		{
			// Отработка активности кнопки "ВЫЙТИ" на различных этапах туториала
			if (!Traning.changeState(EnableAction.MENU_LEAVE_EMPTY, null))
			{
				closeAllInterfaces();
				instance.ChangeCurrentTarget(null);
			}
		}
	}

	/// <summary>
	/// Handler for IsoCameraMove.cameraAtPosition; it takes no action.
	/// </summary>
	private void camAtPos(GameObject go, bool needShowMenu, bool pMoving)
	{
	}

	/// <summary>
	/// Raycasts with the child, clickable and ground masks in turn, and the first hit wins. Only a
	/// ground hit within 1.5 units of DragCancelButton.currentTarget selects it and starts a move.
	/// Callers check that this target is not null first.
	/// </summary>
	private bool IsCurrentNewEntity()
	{		
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit, 100, childClickableMask) || Physics.Raycast(ray, out hit, 100, clickableMask) || Physics.Raycast(ray, out hit, 100, groundMask)) 
		{
			GameObject oCollider = hit.collider.gameObject;
			if (oCollider.tag == "ground")
			{
				float dist = Vector3.Distance(hit.point, DragCancelButton.currentTarget.transform.position);
				if (dist < 1.5f)
				{
					ChangeCurrentTarget(DragCancelButton.currentTarget.gameObject);
					ControlMoveTarget.Enable();
					return true;
				}
			}
		}
		return false;

	}
	
	/// <summary>
	/// Finds the clickable object under the cursor and acts on it; it returns true when a target
	/// was selected. With pMoving set, a movable object starts a move and any other clickable gets
	/// its OnClick. Without pMoving, only an object whose canClick passes is clicked. When control
	/// is disabled, the tutorial must accept the object first.
	/// </summary>
	public bool GetCurrentTarget(bool needShowMenu, bool pMoving)
	{
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		if (enableControl)
		{
			closeAllInterfaces();
		}

		RaycastHit hit;
		if (Physics.Raycast(ray, out hit, 100, childClickableMask) || Physics.Raycast(ray, out hit, 100, clickableMask) || Physics.Raycast(ray, out hit, 100, groundMask)) 
		{
			iClickable clickable = null;
			GameObject oCollider = hit.collider.gameObject;
			
			// A ground hit is resolved through the map to the object standing on that cell. If the
			// cell is closed in a terrain, the terrain becomes the target instead.
			if (hit.collider.gameObject.tag == "ground")
			{
				GameObject findObj = TheMap.GetObjectAtPoint(hit.point, string.Empty);
				if (findObj != null)
				{
					foreach (MonoBehaviour mb in findObj.gameObject.GetComponents<MonoBehaviour>())
					{
						if (mb is iClickable)
						{
							clickable = (iClickable)mb;
							if (clickable != null)
							{
								oCollider = findObj;
								MapObject map_object = findObj.GetComponent<MapObject>();
								if (map_object != null)
								{
									// If several terrains have the cell closed, the last one in
									// the list wins.
									foreach (closedTerrain terrain in TheMap.instance.terrains)
									{
										if (terrain.cellState(map_object.pos.X, map_object.pos.Y) == MapCellState.Closed)
										{
											oCollider = terrain.gameObject;
											clickable = terrain;
										}
									}
								}
							}
						}
					}
				}
			}
			else
			{
				// When several components implement iClickable, the last one found is used.
				foreach (MonoBehaviour mb in oCollider.GetComponents<MonoBehaviour>())
				{
					if (mb is iClickable)
					{
						clickable = (iClickable)mb;
					}
				}
			}

			if (!enableControl)
			{
				if (!Traning.changeState(EnableAction.ENTITY_GET_TARGET, oCollider))
				{
					return false;
				}
			}
			
			if (clickable != null)
			{
				clickable.AnimateClick();
			}
			
			if (pMoving)
			{
				if (clickable != null && clickable.canMove())
				{
					ChangeCurrentTarget(oCollider);
					ControlMoveTarget.Enable();
					return true;
				}
				else
				{
					if (clickable != null)
					{
						ChangeCurrentTarget(oCollider);
						clickable.OnClick();
						return true;
					}
				}
				ChangeCurrentTarget(null);
				return false;
			}
			else
			{
				if (clickable != null && clickable.canClick())
				{
					ChangeCurrentTarget(oCollider);
					clickable.OnClick();
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Reopens the seed window when obj is the currently selected factory.
	/// </summary>
	public void updateState(GameObject obj) {
		if (currentTarget == obj) {
			EntityBase entity = obj.GetComponent<EntityBase>();
			if (entity.WhoAmI == EntityTypes.FACTORY)
			{
				UIManager.Instance.GetWindow<UISeed>().Open(entity);
			}
		}
	}

	public bool anyWindowOpened(bool outerClick = false)
	{
		// Reports no windows until the GUID instance exists.
		if (GUID.instance == null)
		{
			return false;
		}
		return UIManager.Instance.AnyWindowsOpened();
	}

	/// <summary>
	/// Enable does the actual reset; it turns input back on only if no window is still open.
	/// </summary>
	public void closeAllInterfaces()
	{
		Control.Enable();
	}

	// Меню открыло для описания фабрик
	public static void ShowFactoryMenu(EntityBase pFactory)
	{
		instance.menuOpened = false;
		instance.fWaitForMove = -1f;
		currentTargetEntity = pFactory;
		currentTarget = pFactory.gameObject;
		if (pFactory.currentState.plaintState == PlaintState.BROKEN)
		{
			UIProgress.instance.Init(currentTargetEntity);
			currentTargetEntity.AnimateClick();
		}
		else
		{
			UIManager.Instance.GetWindow<UISeed>().Open(pFactory);
		}
	}

	/// <summary>
	/// Centers the camera on the entity, then shows growth progress while it grows and the seed
	/// window in every other state.
	/// </summary>
	public static void ShowSimpleMenu(EntityBase pEntity)
	{
		instance.menuOpened = false;
		instance.fWaitForMove = -1f;
		currentTargetEntity = pEntity;
		currentTarget = pEntity.gameObject;
		IsoCameraMove.SetTarget(pEntity.gameObject.transform.position);
		if (currentTargetEntity.ActionState() == PlaintState.GROW)
		{
			UIProgress.instance.Init(currentTargetEntity);
			currentTargetEntity.AnimateClick();
		}
		else
		{
			UIManager.Instance.GetWindow<UISeed>().Open(pEntity);
		}
	}

	/// <summary>
	/// Acts only on mines: broken opens repair, ready animates if a drop is due and then re-enables
	/// input, growing shows progress, and any other state opens the mine window.
	/// </summary>
	public static void ShowMineMenu(EntityBase pMine)
	{
		instance.menuOpened = false;
		instance.fWaitForMove = -1f;
		currentTargetEntity = pMine;
		currentTarget = pMine.gameObject;
		if (currentTargetEntity.WhoAmI == EntityTypes.MINE)
		{
			if (currentTargetEntity.currentState.plaintState == PlaintState.BROKEN)
			{
				GUID.instance.showRepairWindow(currentTargetEntity, "repair");
			}
			else if (currentTargetEntity.currentState.plaintState == PlaintState.READY)
			{
				if (currentTargetEntity.IsReadyForDrop(DropType.TABLE))
				{
					currentTargetEntity.AnimateClick();
				}
				Enable();
			}
			else if (currentTargetEntity.currentState.plaintState == PlaintState.GROW)
			{
				UIProgress.instance.Init(pMine);
				currentTargetEntity.AnimateClick();
			}
			else
			{
				GUID.instance.showRepairWindow(currentTargetEntity, "mine");
			}
		}
	}

	/// <summary>
	/// Ignored while enableTargetChange is false. Passing null clears currentTarget but leaves
	/// currentTargetEntity as it was, which is why ControlMoveTarget clears that field itself.
	/// </summary>
	public void ChangeCurrentTarget(GameObject newTarget)
	{
		if (!enableTargetChange)
		{
			return;
		}
		
		fWaitForMove = -1;
		movement = 0;
		mouseButtonDown = false;
		currentTarget = newTarget;
		if (currentTarget)
		{
			currentTargetEntity = currentTarget.GetComponent<EntityBase>();
		}
	}

	/// <summary>
	/// Coroutine: it waits one frame, then centers the camera on obj, selects it and opens its
	/// menu.
	/// </summary>
	public IEnumerator delayChangeTarget(GameObject obj)
	{
		yield return null;
		IsoCameraMove.SetTarget(obj, false, false);
		instance.ChangeCurrentTarget(obj);
		iClickable clickable = obj.GetComponent<iClickable>();
		if (clickable != null)
		{
			clickable.ShowMenu();
		}
	}
}
