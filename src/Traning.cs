/*
 * Runs a step-by-step farm tutorial as a static state machine over TranStateNums, and also runs a
 * separate camera cut-scene for story quests. Game code reports player actions through
 * changeState, which assigns the private state property. Each assignment saves the step to
 * Player.instance.tutstep, rebuilds the hint window and arrows, and may assign another state
 * straight away, so one event can chain through several steps. Other code calls IsEnabled to ask
 * whether an action is allowed while the tutorial runs. Resume maps a saved step back to a lesson
 * checkpoint, and camera-arrival callbacks finish the work that must wait until the camera reaches
 * its target.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every member is static, so there is a single tutorial state and a single cut-scene per process.
/// </summary>
public class Traning
{
	/// <summary>
	/// Backing field of state. Assign through the property so the step is saved and the UI is
	/// rebuilt.
	/// </summary>
	private static TranStateNums mCurState;

	/// <summary>
	/// Object the current step points at. The camera is sent to it, and ENTITY_GET_TARGET in
	/// changeState accepts a tap on it. It is cleared on every state assignment.
	/// </summary>
	public static GameObject targetObject;
	/// <summary>
	/// True while a tutorial step runs. Every state assignment sets it, and only the NONE case
	/// clears it. While it is false, IsEnabled allows everything and changeState ignores events.
	/// </summary>
	static private bool active = false;
	/// <summary>
	/// Count of qualifying harvest or plant events in the current lesson. A step that counts
	/// targets resets it to 0 when it begins.
	/// </summary>
	private static int callCounter = 0;
	/// <summary>
	/// Number of events the lesson expects, counted from the farm when the step begins. A value of
	/// 0 lets the first event finish the pet and feed lessons.
	/// </summary>
	private static int callNeeded = 0;
	/// <summary>
	/// Checkpoint chosen by Resume. It is applied when TRANING_OK arrives while state is TRANLOAD.
	/// </summary>
	private static TranStateNums loadState;
	
	/// <summary>
	/// Entity behind the current step. It is cleared on every state assignment and fetched again by
	/// each case that needs it.
	/// </summary>
	static EntityBase targetEs;
	/// <summary>
	/// Screen-space offset added to the next arrow drawn by AtPositionEvent, which resets it to
	/// zero after one use.
	/// </summary>
	static Vector3 shift;

	static string exText = "";




	/// <summary>
	/// True from PlayCatScene until EndCatScene. CatSceneActive checks it together with the stored
	/// mob.
	/// </summary>
	private static bool _catSceneActive = false;

	/// <summary>
	/// Raw access to the active flag. Setting it changes neither the step nor the UI.
	/// </summary>
	public static bool Active
	{
		set { active = value; }
		get { return active; }
	}

	/// <summary>
	/// Public wrapper over isEnabled with the same defaults. pName is compared only by SHOP_BUY and
	/// MOB_FOLLOW.
	/// </summary>
	public static bool IsEnabled(EnableAction pAction, string pName = "")
	{
		return isEnabled(pAction, pName);
	}

	private static bool isEnabled(EnableAction pAction, string pName = "")
	{
		// Outside the tutorial every action is allowed. Inside it, any action without a case below
		// falls through to false.
		if (!active) return true;
		switch (pAction)
		{
			case EnableAction.UI_OPEN: return false;
			// Depends on enum order: progress can open from BUILD_4 and from every value declared
			// after it.
			case EnableAction.PROGRESS_OPEN: return state >= TranStateNums.BUILD_4;
			// Closing a UI is refused in the steps that need it open, such as the seed menu in the
			// harvest, plant, pet and feed steps and the shop in PETBUY_3 and BUILD_3.
			case EnableAction.UI_CLOSE: return !(state == TranStateNums.HARVEST_2 || state == TranStateNums.PLANTSEED_2 || state == TranStateNums.HARVEST_FAIL || state == TranStateNums.PLANTSEED_FAIL || state == TranStateNums.CAR_2 || state == TranStateNums.BAKE_1B || state == TranStateNums.MOB_4 || state == TranStateNums.FEED_2 || state == TranStateNums.FEED_FAIL || state == TranStateNums.PET_2 || state == TranStateNums.PET_FAIL || state == TranStateNums.PET_3 || state == TranStateNums.PETBUY_3 || state == TranStateNums.BUILD_3 || state == TranStateNums.BOOST_2 || state == TranStateNums.BAKE_3);
			case EnableAction.SHOP_OPEN : return state == TranStateNums.BUILD_1 || state == TranStateNums.BUILD_2 || state == TranStateNums.PETBUY_1 || state == TranStateNums.PETBUY_2;
			case EnableAction.MOB_QUEST_OPEN : return state == TranStateNums.MOB_3 || state == TranStateNums.MOB_4;
			// Only the item the current step teaches can be bought: "chicken" in PETBUY_3 and
			// "food_processor" in BUILD_3.
			case EnableAction.SHOP_BUY : return (state == TranStateNums.PETBUY_3 && pName == "chicken") || (state == TranStateNums.BUILD_3 && pName == "food_processor");
			case EnableAction.SHOP_PAGE_SWITCH : return state == TranStateNums.PETBUY_1;
			case EnableAction.ENTITY_BOOST: return state == TranStateNums.BAKE_1B;
			case EnableAction.ENTITY_DROP_TABLE : return state == TranStateNums.BAKE_1C;
			// Following is allowed only for the mob named "teacher", and only in MOB_2 or MOB_3.
			case EnableAction.MOB_FOLLOW : return (state == TranStateNums.MOB_2 || state == TranStateNums.MOB_3) && pName == "teacher";
			case EnableAction.COST_BOOST_PRICE: return state != TranStateNums.BAKE_1A && state != TranStateNums.BAKE_1B;
			case EnableAction.FACTORY_ADD: return (state == TranStateNums.HARVEST_2 || state == TranStateNums.HARVEST_FAIL || state == TranStateNums.PLANTSEED_1 || state == TranStateNums.PLANTSEED_2 || state == TranStateNums.PLANTSEED_3 || state == TranStateNums.PLANTSEED_FAIL || state == TranStateNums.PET_2 || state == TranStateNums.PET_FAIL || state == TranStateNums.PETBUY_1 || state == TranStateNums.FEED_2 || state == TranStateNums.FEED_FAIL || state == TranStateNums.BAKE_3);
			case EnableAction.CAR_DESK_SWITCH : return true;
		}
		return false;
	}

	/// <summary>
	/// Called on load. It maps the saved tutstep to the first step of its lesson, so a
	/// half-finished lesson is replayed from the start. The range tests depend on the declaration
	/// order of TranStateNums, and each _FAIL value is also matched by equality next to its range.
	/// </summary>
	public static void Resume()
	{
		TranStateNums s = (TranStateNums)Player.instance.tutstep;
		
		GUID.instance.traningWindow.faceInit("granny");
		
		// Example: a saved HARVEST_FAIL restarts from HELLO even if it is declared after
		// PLANTSEED_1.
		if (s < TranStateNums.PLANTSEED_1 || s == TranStateNums.HARVEST_FAIL)
		{
			loadState = TranStateNums.HELLO;
		}
		else if (s < TranStateNums.BAKE_1A || s == TranStateNums.PLANTSEED_FAIL)
		{
			loadState = TranStateNums.PLANTSEED_1;
		}
		else if (s < TranStateNums.LEVELUP_1)
		{
			loadState = TranStateNums.BAKE_1A;
		}
		else if (s < TranStateNums.MOB_4)
		{
			// A player still on level 1 gets the first level-up step before the mob lesson starts.
			if (Player.instance.level == 1)
			{
				loadState = TranStateNums.LEVELUP_1;
			}
			else
			{
				loadState = TranStateNums.MOB_1;
			}
			
		}
		else if (s < TranStateNums.PET_1)
		{
			loadState = TranStateNums.MOB_2;
		}
		else if (s < TranStateNums.PETBUY_1 || s == TranStateNums.PET_FAIL)
		{
			loadState = TranStateNums.PET_1;
		}
		else if (s < TranStateNums.FEED_1)
		{
			loadState = TranStateNums.PETBUY_1;
		}
		else if (s < TranStateNums.LEVELUP_2 || s == TranStateNums.FEED_FAIL)
		{
			loadState = TranStateNums.FEED_1;
		}
		else if (s < TranStateNums.BOOST_1)
		{
			loadState = TranStateNums.BUILD_1;
		}
		else if (s < TranStateNums.END_FIRST_TRANING)
		{
			// In the last lesson, any factory in its "repaired" state sends the player to
			// SHOW_BOX. Otherwise the first run is treated as finished.
			EntityFactory[] factories = PlayerEntities.instance.GetComponentsInChildren<EntityFactory>();
			bool isRep = false;
			foreach (EntityFactory f in factories)
				if (f.currentState.name == "repaired") {isRep = true; break;}
			
			if (isRep)
			{
				loadState = TranStateNums.SHOW_BOX;
			}
			else
			{
				loadState = TranStateNums.END_FIRST_TRANING;
			}
		}
		else
		{
			loadState = TranStateNums.NONE;
		}




		// HELLO and NONE are applied at once, but only for players at level 2 or below. Higher
		// levels go to END_TRANING instead. Any other checkpoint waits in TRANLOAD until
		// TRANING_OK applies loadState.
		if (loadState == TranStateNums.HELLO || loadState == TranStateNums.NONE)
		{
			if (Player.instance.level <= 2)
				state = loadState;
			else
				state = TranStateNums.END_TRANING;
			
		}
		else
		{
			state = TranStateNums.TRANLOAD;
		}

	}

	/// <summary>
	/// Called from HELLO to prepare the starting farm. The first two beds get "wheat" and the
	/// others "corn", every animal gets "chicken", and TimerEnd is called on each one.
	/// </summary>
	private static void FarmOnStart()
	{
		List<EntityGardenBed> beds = PlayerEntities.GetEntities<EntityGardenBed>(EntityTypes.GARDENBED, string.Empty);
		for (int i = 0; i < beds.Count; i++)
		{
			if (i < 2)
				beds[i].ChangeState("wheat");
			else
				beds[i].ChangeState("corn");
			
			beds[i].TimerEnd();
		}
		
		List<EntityAnimal> cocks = PlayerEntities.GetEntities<EntityAnimal>(EntityTypes.ANIMAL, string.Empty);
		foreach (EntityAnimal e in cocks)
		{
			e.ChangeState("chicken");
			e.TimerEnd();
		}
		
	}

	/// <summary>
	/// Each assignment runs one step. It saves the step, marks the tutorial active, clears both
	/// targets, opens the window with text looked up by the enum name, and then runs the matching
	/// case. A case that assigns state again recurses into this setter. After the nested call
	/// returns, the outer call continues. Cases that return early skip the trailing tracking and
	/// input block, because the nested call has already run it.
	/// </summary>
	private static TranStateNums state
	{
		get { return mCurState; }
		set
		{
			mCurState = value;
			if (mCurState != TranStateNums.TRANLOAD)
			{
				// TRANLOAD is never saved. The stored step therefore still names the real lesson
				// if the game closes while loading.
				Player.instance.tutstep = (int)mCurState;
			}
			active = true;
			
			targetEs = null;
			targetObject = null;

			GUID.instance.traningWindow.Open();

			List<Vector3> arrows = new List<Vector3>();

			// The text key is the enum name; for example, HARVEST_1 looks up "HARVEST_1".
			GUID.instance.traningWindow.UItext.text = Language.GetValue(mCurState.ToString());
			
			int needed;

			bool cals = true;
			
			// Default window placement. Some cases below move the window.
			UITraning.SetWindowsPosition(UITraning.TutorialPosition.BottomRight);

			switch (mCurState)
			{
				
				// Ends the tutorial: hides the window and arrow, enables input, clears active, and
				// shows and initialises the quest list.
				case TranStateNums.NONE :
					GUID.instance.traningWindow.Close(false);
					TArrow.visible = false;
					Control.Enable();
					active = false;
					
					GUID.instance.facedQList.SetActive(true);
					GUID.instance.facedQList.init();
					break;

				// Waits for TRANING_OK after Resume. The only change here is hiding the quest
				// list.
				case TranStateNums.TRANLOAD :
					GUID.instance.facedQList.SetActive(false);
					break;
				
				case TranStateNums.HELLO :
					GUID.instance.traningWindow.faceInit("granny");
					UITraning.SetWindowsPosition(UITraning.TutorialPosition.TopLeft);
					
					// The quest list is emptied before the desk check, so the tutorial begins with
					// no quests.
					Quests.quests.Clear();
					DeskBuilding.instance.check();
					
					
					GUID.instance.facedQList.SetActive(false);
					GUID.instance.traningWindow.SetButtonActive(true);
					FarmOnStart();

					break;
				
				case TranStateNums.LEVELUP_1 :
					GUID.instance.traningWindow.Close(false);
					TArrow.visible = false;
					
					// Adds exactly PlayerExperience.tillLevelUp experience. The step then waits
					// for LEVELUP_HIDE, which moves state to the next enum value.
					PlayerItems.AddItem("experience", PlayerExperience.tillLevelUp, null, false, true);
					break;

				
				case TranStateNums.LEVELUP_2:
					GUID.instance.traningWindow.Close(false);
					TArrow.visible = false;
					PlayerItems.AddItem("experience", PlayerExperience.tillLevelUp, null, false, true);
					break;
				
				case TranStateNums.LEVELUP_3:
					GUID.instance.traningWindow.Close(false);
					TArrow.visible = false;
					PlayerItems.AddItem("experience", PlayerExperience.tillLevelUp, null, false, true);
					// Goes straight to NONE. The return stops the tail from running a second time
					// with NONE as the state.
					state = TranStateNums.NONE;
					return;
				
				case TranStateNums.HARVEST_1:
					// Counts sown beds whose currentTimer is below 1, and targetObject ends on the
					// last of them. Example: three beds, two of them sown with timer 0, give
					// needed = 2, and the second of those two is targeted.
					needed = 0;
					foreach (EntityGardenBed bed in PlayerEntities.GetEntities<EntityGardenBed>(EntityTypes.GARDENBED, string.Empty))
					{
						if (bed.currentState.plaintState == PlaintState.SOW)
						{
							if (bed.currentTimer < 1)
							{	
								targetObject = bed.gameObject;
								needed++;
							}
						}				
					}
					
					// The arrow is drawn later by AtPositionEvent when the camera reports arrival.
					// waitFlag tells that handler to draw it.
					if (targetObject)
					{
						TArrow.waitFlag = true;
						IsoCameraMove.cameraAtPosition += AtPositionEvent;
						IsoCameraMove.SetTarget(targetObject);	
					}
					
					GUID.instance.traningWindow.SetButtonActive(false);
					callCounter = 0;
					callNeeded = needed;
					
					break;
				
				case TranStateNums.HARVEST_2 :
					
					// The seed coordinate is added last and the list is then reversed, so the seed
					// icon plays first and the beds follow in reverse order. Example: beds A and B
					// give [seed, B, A].
					arrows.Clear();
					foreach (EntityGardenBed bed in PlayerEntities.instance.GetComponentsInChildren<EntityGardenBed>())
						arrows.Add(TArrow.WorldToScreenCoord(bed.gameObject.transform.position));
					
					arrows.Add(TArrow.GetSeedCoord(1, 1));
					arrows.Reverse();
					TArrow.PlayAnim(arrows, TAroowPos.top);
					
					GUID.instance.traningWindow.SetButtonActive(false);
					break;	
				
				case TranStateNums.HARVEST_3 :
					TArrow.visible = false;
					Control.instance.closeAllInterfaces();
					state = TranStateNums.PLANTSEED_1;
					break;
				
				case TranStateNums.HARVEST_FAIL :
					// Reached when the seed menu is left empty. If at least one harvest has
					// already been counted, the lesson is finished instead of retried. The return
					// skips the tail that the nested HARVEST_3 call has already run.
					if (callCounter > 0)
					{
						state = TranStateNums.HARVEST_3;
						return;
					}
					
					arrows.Clear();
					TArrow.StopAllAnims();
					Control.instance.closeAllInterfaces();
					
					foreach (EntityGardenBed bed in PlayerEntities.instance.GetComponentsInChildren<EntityGardenBed>())
					{
						if (bed.currentState.plaintState == PlaintState.SOW)
						{
							arrows.Add(TArrow.WorldToScreenCoord(bed.gameObject.transform.position));

							// cals lets only the first sown bed become the current target and open
							// its menu. The other sown beds only get arrows.
							if (cals)
							{
								Control.instance.ChangeCurrentTarget(bed.gameObject);
								bed.ShowMenu();
								cals = false;
							}
						}
					}
	
					arrows.Add(TArrow.GetSeedCoord(1, 1));
					arrows.Reverse();
					TArrow.PlayAnim(arrows, TAroowPos.top);
					GUID.instance.traningWindow.SetButtonActive(false);					
					break;	

				case TranStateNums.PLANTSEED_1 :
					needed = 0;
					foreach (EntityGardenBed bed in PlayerEntities.instance.GetComponentsInChildren<EntityGardenBed>())
					{
						// Planting targets beds that are not sown, the opposite filter to
						// HARVEST_1.
						if (bed.currentState.plaintState != PlaintState.SOW)
						{
							targetObject = bed.gameObject;
							needed++;
						}
					}

					if (targetObject)
					{
						TArrow.waitFlag = true;
						IsoCameraMove.cameraAtPosition += AtPositionEvent;
						IsoCameraMove.SetTarget(targetObject);
					}
  						
					arrows.Add(TArrow.GetSeedCoord(1, 1));
					arrows.Reverse();
					TArrow.PlayAnim(arrows, TAroowPos.top);
					GUID.instance.traningWindow.SetButtonActive(false);
					
					callCounter = 0;
					callNeeded = needed;
					break;	
									
				case TranStateNums.PLANTSEED_2 :
					foreach (EntityGardenBed bed in PlayerEntities.instance.GetComponentsInChildren<EntityGardenBed>())
						arrows.Add(TArrow.WorldToScreenCoord(bed.gameObject.transform.position));
					
					arrows.Add(TArrow.GetSeedCoord(3, 1));
					arrows.Reverse();
					TArrow.PlayAnim(arrows, TAroowPos.top);
					
					GUID.instance.traningWindow.SetButtonActive(false);
					break;	
				
				case TranStateNums.PLANTSEED_3 :
					TArrow.visible = false;
					Control.instance.closeAllInterfaces();
					state = TranStateNums.BAKE_1A;
					break;
				
				case TranStateNums.PLANTSEED_FAIL :
					// Same rule as HARVEST_FAIL: one counted plant event is enough to finish the
					// lesson.
					if (callCounter > 0)
					{
						state = TranStateNums.PLANTSEED_3;
						return;
					}
					
					arrows.Clear();
					TArrow.StopAllAnims();
					Control.instance.closeAllInterfaces();
					
					foreach (EntityGardenBed bed in PlayerEntities.instance.GetComponentsInChildren<EntityGardenBed>())
					{
						if (bed.currentState.plaintState != PlaintState.SOW)
						{
							arrows.Add(TArrow.WorldToScreenCoord(bed.gameObject.transform.position));
							
							if (cals)
							{
								Control.instance.ChangeCurrentTarget(bed.gameObject);
								bed.ShowMenu();
								cals = false;
							}
						}
					}
					
					arrows.Add(TArrow.GetSeedCoord(3, 1));
					arrows.Reverse();
					TArrow.PlayAnim(arrows, TAroowPos.top);
					GUID.instance.traningWindow.SetButtonActive(false);					
					break;	
				
				case TranStateNums.BAKE_1A:
					
					// Uses the first bakery entity. If its factory is not already in GROW, a
					// "batton" job is started, which gives BAKE_1B a running job to speed up.
					targetEs = PlayerEntities.getEnteties("bakery")[0];
					targetObject = targetEs.gameObject;
					    
					TArrow.waitFlag = true;
					
					IsoCameraMove.cameraAtPosition += AtPositionEvent;
					IsoCameraMove.SetTarget(targetEs.texturedObject);
					GUID.instance.traningWindow.SetButtonActive(false);
					
					EntityFactory factory1 = targetEs.GetComponent<EntityFactory>();
					PlaintState pstate = factory1.ActionState();
					
					if(pstate != PlaintState.GROW)
					{
						factory1.setJob("batton");
					}
					break;
				
				case TranStateNums.BAKE_1B:
					
					arrows.Clear();
					// Points at the window's speed-up button. ENTITY_BOOST in this step leads to
					// MAKEFOOD_1, which passes straight on to BAKE_3.
					arrows.Add(TArrow.WorldToScreenCoord(GUID.instance.traningWindow.FactorySpeedUp.transform.position));
					TArrow.PlayAnim(arrows, TAroowPos.right);
					
					UITraning.SetWindowsPosition(UITraning.TutorialPosition.TopLeft);
					break;
				
				case TranStateNums.BAKE_1C:
					targetEs = PlayerEntities.getEnteties("bakery")[0];
					targetObject = targetEs.gameObject;
					
					Control.instance.closeAllInterfaces();
					GUID.instance.traningWindow.SetButtonActive(false);
					
					TArrow.waitFlag = true;
					IsoCameraMove.cameraAtPosition += AtPositionEvent;
					IsoCameraMove.SetTarget(targetEs.texturedObject);
					break;
				
				case TranStateNums.MAKEFOOD_1 : state = TranStateNums.BAKE_3; break;
				
				case TranStateNums.BAKE_3:	
					
					arrows.Clear();
					
					// The points [zero, seed(0,0)] are reversed into [seed(0,0), zero]. One wheat
					// and one corn are added, and MENU_LEAVE_ACTIVE then moves to BAKE_4.
					arrows.Add(Vector3.zero);
					arrows.Add(TArrow.GetSeedCoord(0, 0));
					
					arrows.Reverse();
					
					TArrow.PlayAnim(arrows, TAroowPos.top);
					GUID.instance.traningWindow.SetButtonActive(false);
					
					PlayerItems.AddItem("wheat", 1, null, false, true);
					PlayerItems.AddItem("corn", 1, null, false, true);
					
					UITraning.SetWindowsPosition(UITraning.TutorialPosition.TopRight);
					break;
				
				case TranStateNums.BAKE_4:
					// BAKE_4 returns to BAKE_1C. There, the ENTITY_DROP_TABLE event leads to
					// BAKE_2.
					Control.instance.closeAllInterfaces();
					TArrow.visible = false;
					state = TranStateNums.BAKE_1C;
					break;
				
				case TranStateNums.BAKE_2:
					
					// Starts another "batton" job at the bakery, gives 2 wheat, and jumps to
					// LEVELUP_1. The return skips the tail that the nested step has already run.
					Control.instance.closeAllInterfaces();
					targetEs = PlayerEntities.getEnteties("bakery")[0];
					TArrow.visible = false;
					
					targetEs.setJob("batton");
					
					PlayerItems.AddItem("wheat", 2, null, false, true);

					state = TranStateNums.LEVELUP_1;
					return;
				
				
				
				case TranStateNums.MOB_1 :

					
					// The mob is looked up, and the step then moves on to MOB_2 at once. That
					// nested assignment clears targetEs and looks the mob up again.
					targetEs = FarmMobs.GetMobForTraning();

                    
					state = TranStateNums.MOB_2;
		
					break;
				
				case TranStateNums.MOB_2 :
					

					targetEs = FarmMobs.GetMobForTraning();
					targetObject = targetEs.gameObject;


					TArrow.waitFlag = true;
					// The arrow lands 50 units above the mob on screen. follow keeps the camera on
					// the mob while it walks.
					shift = new Vector3(0, 50, 0);
					IsoCameraMove.follow(targetEs.gameObject);
					IsoCameraMove.cameraAtPosition += AtPositionEvent;
					IsoCameraMove.SetTarget(targetEs.texturedObject);
					GUID.instance.traningWindow.SetButtonActive(false);
						
					// A mob that is already in "wait" skips the MOB_COME event that MOB_2 would
					// otherwise wait for.
					if (targetEs.currentState.name == "wait")
					{
						state = TranStateNums.MOB_3;
						return;
					}
					break;
				
				case TranStateNums.MOB_3 :
					
					targetEs = FarmMobs.GetMobForTraning();
					targetObject = targetEs.gameObject;
					
					// Forces the mob into "wait" and rewrites its first request to one "batton",
					// with a drop of exactly one item. The bakery steps have started jobs of that
					// same type.
					targetEs.ChangeState("wait");
					targetEs.currentState.requiredItems[0].typeName = "batton";
					targetEs.currentState.requiredItems[0].count = 1;
					targetEs.currentState.dropItems[0].maxCount = 1;
					targetEs.currentState.dropItems[0].minCount = 1;

					TArrow.waitFlag = true;
					shift = new Vector3(0, 50, 0);
					IsoCameraMove.follow(targetEs.gameObject);
					IsoCameraMove.cameraAtPosition += AtPositionEvent;
					IsoCameraMove.SetTarget(targetEs.texturedObject);
					GUID.instance.traningWindow.SetButtonActive(false);
					
					break;	

				case TranStateNums.MOB_4 :
					GUID.instance.traningWindow.SetButtonActive(false);

					// There is no Reverse here, so the points play in the order added: seed(0,0),
					// then zero. follow(null) stops the camera tracking the mob.
					arrows.Add(TArrow.GetSeedCoord(0, 0));
					arrows.Add(Vector3.zero);
					TArrow.PlayAnim(arrows, TAroowPos.top);
					IsoCameraMove.follow(null);
					
					UITraning.SetWindowsPosition(UITraning.TutorialPosition.TopRight);
					break;
				
				// Returns before the tail, so input is not disabled again and no tracking event is
				// sent. MOB_SMILE then moves on to PET_1.
				case TranStateNums.MOB_5 :
					TArrow.visible = false;
					GUID.instance.traningWindow.faceInit("teacher");
					return;
				
				
				case TranStateNums.PET_1:
					GUID.instance.traningWindow.faceInit("granny");
					
					// callNeeded counts READY animals. Each ENTITY_HARVEST in PET_2 or PET_FAIL
					// adds one, and reaching the count moves to PET_3. Example: two ready chickens
					// mean the second collection finishes the step.
					needed = 0;
					foreach (EntityAnimal animal in PlayerEntities.instance.GetComponentsInChildren<EntityAnimal>())
					{
						if (animal.currentState.plaintState == PlaintState.READY)
						{
							needed++;
						}				
					}
					
					targetEs = PlayerEntities.GetEntities<EntityYard>(EntityTypes.YARD, "coop")[0];
					targetObject = targetEs.gameObject;
					
					IsoCameraMove.SetTarget(targetEs.gameObject);
					// The coop arrow is placed 250 screen units above the coop.
					shift = new Vector3(0, 250, 0);
					TArrow.waitFlag = true;
					IsoCameraMove.cameraAtPosition += AtPositionEvent;
					
					GUID.instance.traningWindow.faceInit("granny");
					GUID.instance.traningWindow.SetButtonActive(false);
					callCounter = 0;
					callNeeded = needed;
					break;	
				
				case TranStateNums.PET_2 :
					
					cals = false;
					foreach (EntityAnimal animal in PlayerEntities.instance.GetComponentsInChildren<EntityAnimal>())
					{
						if (animal.currentState.plaintState == PlaintState.READY)
						{
							arrows.Add(TArrow.WorldToScreenCoord(animal.texturedObject.transform.position));
						}
					}
					
					// The seed coordinate depends on the count: (2,2) when fewer than two animals
					// were ready, otherwise (1,1).
					if (callNeeded < 2)
						arrows.Add(TArrow.GetSeedCoord(2, 2));
					else
						arrows.Add(TArrow.GetSeedCoord(1, 1));
					
					arrows.Reverse();
					TArrow.PlayAnim(arrows, TAroowPos.top);
					
					GUID.instance.traningWindow.SetButtonActive(false);
					break;	
				
				case TranStateNums.PET_3 :
					TArrow.visible = false;
					Control.instance.closeAllInterfaces();
					state = TranStateNums.PETBUY_1;
					break;
				
				case TranStateNums.PET_FAIL :
					// A fail after at least one collection finishes the lesson instead of retrying
					// it.
					if (callCounter > 0)
					{
						state = TranStateNums.PET_3;
						return;
					}
					
					foreach (EntityAnimal animal in PlayerEntities.instance.GetComponentsInChildren<EntityAnimal>())
					{
						if (animal.currentState.plaintState == PlaintState.READY)
						{
							arrows.Add(TArrow.WorldToScreenCoord(animal.gameObject.transform.position));
						}
					}
					
					if (callNeeded < 2)
						arrows.Add(TArrow.GetSeedCoord(2, 2));
					else
						arrows.Add(TArrow.GetSeedCoord(1, 1));
					
					arrows.Reverse();
					TArrow.PlayAnim(arrows, TAroowPos.top);
					
					GUID.instance.traningWindow.SetButtonActive(false);					
					break;	
				
				
				
				
				case TranStateNums.PETBUY_1 :
					
					GUID.instance.traningWindow.SetButtonActive(false);
					
					// The coop is only used to aim the camera. The arrow points at the main shop
					// button, and SHOP_PAGE_SWITCH then moves to PETBUY_2.
					targetEs = PlayerEntities.GetEntities<EntityYard>(EntityTypes.YARD, "coop")[0];
					
					arrows.Clear();
					arrows.Add(TArrow.WorldToScreenCoord(UIMain.Instance.shopButton.transform.position));
					TArrow.PlayAnim(arrows, TAroowPos.left);
					
					IsoCameraMove.SetTarget(targetEs.texturedObject);
					break;	
				
				case TranStateNums.PETBUY_2 :
					// If the shop already shows the ANIMAL page, this step is skipped. Otherwise
					// the arrow points at the first tab whose lower-cased name is "animal".
					if (UIShop.instance.currentPage == "ANIMAL")
					{
						state = TranStateNums.PETBUY_3;
					}
					else
					{
						foreach (UIShopTab page in UIShop.instance.GetComponentsInChildren<UIShopTab>())
						{
							if (page.pageName.ToLower() == "animal")
							{
								arrows.Add(TArrow.WorldToScreenCoord(page.transform.position));
								break;
							}
						}

						TArrow.PlayAnim(arrows, TAroowPos.left);
						GUID.instance.traningWindow.SetButtonActive(false);
					}
					break;	
				
				case TranStateNums.PETBUY_3 :

					// Points at the first shop item with a visible count label, 70 units below its
					// screen position, and then at a spot 100 units above the coop.
					// ENTITY_PLACED_DOCK then moves to PETBUY_4.
					foreach (UIShopItem item in UIShop.instance.ItemsList.GetComponentsInChildren<UIShopItem>())
					{
						if (item.countLabel.gameObject.activeSelf)
						{
							arrows.Add(TArrow.WorldToScreenCoord(item.gameObject.transform.position) + new Vector3(0, -70, 0));
							break;
						}
					}
					
					
					EntityYard coop = PlayerEntities.GetEntities<EntityYard>(EntityTypes.YARD, "coop")[0];
					
					arrows.Add(TArrow.WorldToScreenCoord(coop.gameObject.transform.position) + new Vector3(0, 100, 0));
					
					TArrow.PlayAnim(arrows, TAroowPos.top);
					
					GUID.instance.traningWindow.SetButtonActive(false);
					break;	
				
				case TranStateNums.PETBUY_4 :
					
					TArrow.visible = false;
					Control.instance.closeAllInterfaces();
					// Closes the shop before the feeding lesson, because closing is refused while
					// PETBUY_3 is active.
					UIShop.instance.Close(false);
					state = TranStateNums.FEED_1;
					break;	
				
				
				
				
				case TranStateNums.FEED_1 :
					needed = 0;
					// Counts FREE or UNACTIVE animals. Each ENTITY_PLANT in FEED_2 or FEED_FAIL
					// adds one, and reaching the count, or a count of 0, moves to FEED_3.
					foreach (EntityAnimal animal in PlayerEntities.instance.GetComponentsInChildren<EntityAnimal>())
					{
						if (animal.currentState.plaintState == PlaintState.FREE || animal.currentState.plaintState == PlaintState.UNACTIVE)
						{
							needed++;
						}				
					}
					
					targetEs = PlayerEntities.GetEntities<EntityYard>(EntityTypes.YARD, "coop")[0];
					targetObject = targetEs.gameObject;
					
					shift = new Vector3(0, 250, 0);
					
					TArrow.waitFlag = true;
					IsoCameraMove.cameraAtPosition += AtPositionEvent;
					IsoCameraMove.SetTarget(targetEs.texturedObject);
					
					arrows.Add(TArrow.WorldToScreenCoord(targetEs.texturedObject.transform.position));

					GUID.instance.traningWindow.SetButtonActive(false);
					
					callCounter = 0;
					callNeeded = needed;
					break;	
				
				
				
				
				
				case TranStateNums.FEED_2 :
					cals = false;
					foreach (EntityAnimal animal in PlayerEntities.instance.GetComponentsInChildren<EntityAnimal>())
					{
						if (animal.WhoAmI == EntityTypes.ANIMAL && (animal.currentState.plaintState == PlaintState.FREE || animal.currentState.plaintState == PlaintState.UNACTIVE))
						{
							arrows.Add(TArrow.WorldToScreenCoord(animal.gameObject.transform.position));
						}
						else if (animal.WhoAmI == EntityTypes.ANIMAL && animal.currentState.plaintState == PlaintState.READY)
						{
							// Here cals records whether any animal is READY. That choice selects
							// seed (2,1) instead of (1,1).
							cals = true;
						}
					}
					
					if (cals)
						arrows.Add(TArrow.GetSeedCoord(2, 1));
					else
						arrows.Add(TArrow.GetSeedCoord(1, 1));
					
					arrows.Reverse();
					TArrow.PlayAnim(arrows, TAroowPos.top);
					
					GUID.instance.traningWindow.SetButtonActive(false);
					break;	
				
				
				
				
				case TranStateNums.FEED_3 :
					
					TArrow.visible = false;
					Control.instance.closeAllInterfaces();
					state = TranStateNums.LEVELUP_2;
					break;	
				
				
				
				
				case TranStateNums.FEED_FAIL :
					if (callCounter > 0)
					{
						state = TranStateNums.FEED_3;
						return;
					}
					
					cals = false;
					foreach (EntityAnimal animal in PlayerEntities.instance.GetComponentsInChildren<EntityAnimal>())
					{
						if (animal.currentState.plaintState == PlaintState.FREE || animal.currentState.plaintState == PlaintState.UNACTIVE)
						{
							arrows.Add(TArrow.WorldToScreenCoord(animal.gameObject.transform.position));
						}
						else if (animal.WhoAmI == EntityTypes.ANIMAL && animal.currentState.plaintState == PlaintState.READY)
						{
							cals = true;
						}
					}				
					
					if (cals)
						arrows.Add(TArrow.GetSeedCoord(2, 1));
					else
						arrows.Add(TArrow.GetSeedCoord(1, 1));
					
					arrows.Reverse();
					TArrow.PlayAnim(arrows, TAroowPos.top);
					
					GUID.instance.traningWindow.SetButtonActive(false);
					break;	
				
				
				
				
				
				case TranStateNums.CAR_0 :
					
					// If the car is neither waiting nor parked, the car lesson is skipped and
					// BUILD_1 starts.
					if (GUID.instance.Car.carState != CarState.WAIT && GUID.instance.Car.carState != CarState.PARKED)
					{
						state = TranStateNums.BUILD_1;
						return;
					}

					// Gives exactly what the rewritten first quest asks for, one egg and two corn.
					// The quest then rewards 3 experience and 7 coin.
					PlayerItems.AddItem("egg", 1, null, false, false);
					PlayerItems.AddItem("corn", 2, null, false, false);

					Quests.fillQuests(false);
					// Quests.quests[0] is rewritten only after fillQuests has filled the list.
					Quests.quests[0].requiredItems.Clear();
					Quests.quests[0].requiredItems.Add(new QuestItem("egg", 1));
					Quests.quests[0].requiredItems.Add(new QuestItem("corn", 2));
					Quests.quests[0].rewardItems.Clear();
					Quests.quests[0].addReward("experience", 3);
					Quests.quests[0].addReward("coin", 7);

					Quests.fillQuests(false);
					DeskBuilding.instance.check();
					PlayerItems.callEvent();
					GUID.instance.traningWindow.faceInit("teacher");
					state = TranStateNums.CAR_1;
					break;	
				
				
				case TranStateNums.CAR_1 :
					
					// The desk arrow is offset 50 right and 180 up. CAR_DESK_OPEN or CAR_CLICK
					// moves to CAR_2, and CAR_SEND moves to BUILD_1.
					targetObject = DeskBuilding.instance.gameObject;
					
					TArrow.waitFlag = true;
					shift = new Vector3(50, 180, 0);
					IsoCameraMove.cameraAtPosition += AtPositionEvent;
					IsoCameraMove.SetTarget(targetObject);
					GUID.instance.traningWindow.SetButtonActive(false);
					break;	
				
				
				
				
				case TranStateNums.CAR_2 :
					
					arrows.Clear();
					arrows.Add(TArrow.WorldToScreenCoord(GUID.instance.traningWindow.CarBut.transform.position));
					TArrow.PlayAnim(arrows, TAroowPos.left);
					
					GUID.instance.traningWindow.SetButtonActive(false);
					UITraning.SetWindowsPosition(UITraning.TutorialPosition.TopRight);
					break;	
				
				
				
				
				
				case TranStateNums.BUILD_1 :
					// A non-null "food_processor" lookup skips the build steps and goes to
					// SHOW_BOX.
					if (PlayerEntities.getEnteties("food_processor") != null)
					{
						state = TranStateNums.SHOW_BOX;
						return;
					}
					
					EntityYard animalYard = PlayerEntities.GetEntities<EntityYard>(EntityTypes.YARD, "coop")[0];
					// The camera is aimed 2 units along x from the coop while the arrow points at
					// the shop button.
					IsoCameraMove.SetTarget(animalYard.transform.position + new Vector3(2f, 0f));
					GUID.instance.traningWindow.faceInit("granny");
					
					arrows.Clear();
					arrows.Add(TArrow.WorldToScreenCoord(UIMain.Instance.shopButton.transform.position));
					TArrow.PlayAnim(arrows, TAroowPos.left);
					
					GUID.instance.traningWindow.SetButtonActive(false);
					
					break;	
				
				
				
				
				
				case TranStateNums.BUILD_2 :
					// Same pattern as PETBUY_2, but for the CRAFT page and the tab named "craft".
					if (UIShop.instance.currentPage == "CRAFT")
					{
						state = TranStateNums.BUILD_3;
					}
					else
					{
						foreach (UIShopTab page in UIShop.instance.GetComponentsInChildren<UIShopTab>())
						{
							if (page.pageName.ToLower() == "craft")
							{
								arrows.Add(TArrow.WorldToScreenCoord(page.transform.position));
								break;
							}
						}
						
						TArrow.PlayAnim(arrows, TAroowPos.left);
						GUID.instance.traningWindow.SetButtonActive(false);
					}
					break;	
				
				case TranStateNums.BUILD_3 :

					foreach (UIShopItem item in UIShop.instance.ItemsList.GetComponentsInChildren<UIShopItem>())
					{
						if (item.countLabel.gameObject.activeSelf)
						{
							arrows.Add(TArrow.WorldToScreenCoord(item.gameObject.transform.position) + new Vector3(0, -70, 0));
							break;
						}
					}
					
					// The food_processor prefab's Gaborites size sets the size of the place marked
					// at the fixed map point (0.12, 2.91). The second arrow point is a fixed (0,
					// -50).
					Vector3 size = Entities.GetEntityPrefab("food_processor").GetComponent<MapObject>().Gaborites;
					UITraning.ShowPlace(new UnityEngine.Vector2(0.12f, 2.91f), new UnityEngine.Vector2(size.x, size.y));
					arrows.Add(new Vector3(0, -50, 0));
					TArrow.PlayAnim(arrows, TAroowPos.top);
					
					GUID.instance.traningWindow.SetButtonActive(false);
					break;	
				
				case TranStateNums.BUILD_4 :

					// The shop is closed and SHOW_BOX runs first. targetEs is then fetched again
					// and the processor is boosted.
					TArrow.visible = false;
					Control.instance.closeAllInterfaces();
					UIShop.instance.Close(false);
					state = TranStateNums.SHOW_BOX;
					targetEs = PlayerEntities.getEnteties("food_processor")[0];
					targetEs.boost();
					break;	
				
				case TranStateNums.BOOST_1 :

					targetEs = PlayerEntities.getEnteties("food_processor")[0];
					// Only a processor still in its "build" state takes part in the boost lesson.
					// Any other state skips to SHOW_BOX.
					if (targetEs.currentState.name != "build")
					{
						state = TranStateNums.SHOW_BOX;
						return;
					}
					
					targetObject = targetEs.gameObject;
					
					TArrow.waitFlag = true;
					IsoCameraMove.cameraAtPosition += AtPositionEvent;
					IsoCameraMove.SetTarget(targetEs.texturedObject);
					GUID.instance.traningWindow.SetButtonActive(false);
					break;	
				
				case TranStateNums.BOOST_2 :

					arrows.Clear();
					arrows.Add(TArrow.WorldToScreenCoord(GUID.instance.traningWindow.SpeedBut.transform.position));
					TArrow.PlayAnim(arrows, TAroowPos.right);
					
					GUID.instance.traningWindow.SetButtonActive(false);
					
					
					targetEs = PlayerEntities.getEnteties("food_processor")[0];
					if (targetEs.currentState.name != "build")
					{
						state = TranStateNums.SHOW_BOX;
						return;
					}

					// Shortens the remaining build to 10 by setting both the state timer and the
					// deadline, Clocks.time + 10.
					targetEs.currentState.timer = 10;
					targetEs.currentTimer = Clocks.time + 10;
					
					
					UITraning.SetWindowsPosition(UITraning.TutorialPosition.TopLeft);
					break;	
				
				
				
				case TranStateNums.SHOW_BOX :
					
					// The window is closed and the arrow list is still empty at this point. The
					// visible arrow comes from AtPositionEvent when the camera reaches the
					// processor. ENTIY_SHOW_BOX for the processor then moves to END_FIRST_TRANING.
					targetEs = PlayerEntities.getEnteties("food_processor")[0];
					targetObject = targetEs.gameObject;
					    
					Control.instance.closeAllInterfaces();
					GUID.instance.traningWindow.Close(false);

					TArrow.waitFlag = true;
					IsoCameraMove.cameraAtPosition += AtPositionEvent;
					IsoCameraMove.SetTarget(targetEs.texturedObject);
					TArrow.PlayAnim(arrows, TAroowPos.top);
					break;	
				
				case TranStateNums.END_FIRST_TRANING :
					state = TranStateNums.END_TRANING;
					break;
				
				case TranStateNums.END_TRANING :
					IsoCameraMove.SetTarget(DeskBuilding.instance.gameObject, false, true);
					
					GUID.instance.traningWindow.faceInit("granny");
					TArrow.visible = false;
					GUID.instance.traningWindow.SetButtonActive(true);
					// Adds 30 less than the experience still missing, leaving the player 30 short.
					// TRANING_OK later goes to LEVELUP_3, which adds the whole remaining amount.
					PlayerItems.AddItem("experience", PlayerExperience.tillLevelUp - 30, null, false, true);
					FarmMobs.ReGenerate(true);
					break;
				
			}
			

			// Reads state after the switch. When a case assigned state and then broke, this block
			// reports the nested step and disables input again.
			if (state != TranStateNums.NONE)
			{
				// The tracking event is sent only when the connection flag is set. Its value is
				// the numeric step.
				if (TapjoyMimenia.isConnected)
				{
					Mimenia.SDK.Plugins.Statistics.TrackEvent("Traning", state.ToString(), string.Empty, (int)state);
				}
				Control.Disable();
			}
			else
			{
				// When the step is NONE, the rate window is shown and input is enabled instead of
				// disabled.
				GUID.instance.showRateWindow();
				Control.Enable();
			}

		}
	}

	/// <summary>
	/// Entry point for game events. It returns true to tell the caller the event is handled or
	/// allowed: always for SHOP_OPEN, LEVELUP_HIDE and actions without a case, for the FAIL moves
	/// in MENU_LEAVE_EMPTY, and for an accepted tap in ENTITY_GET_TARGET. Every other path returns
	/// false. Outside the tutorial it returns false for every action.
	/// </summary>
	public static bool changeState(EnableAction pAction, GameObject go = null)
	{
		if (!active) return false;
		
		switch (pAction)
		{
			
			case EnableAction.ENTITY_PLANT :
				// In the plant lesson each plant only raises callCounter. The lesson ends through
				// MENU_LEAVE_EMPTY and the FAIL case.
				if (state == TranStateNums.PLANTSEED_2 || state == TranStateNums.PLANTSEED_FAIL)
				{
					callCounter++;
				}
				else if (state == TranStateNums.FEED_2 || state == TranStateNums.FEED_FAIL)
				{
					// Example: with callNeeded 2, the first plant makes callCounter 1, and the
					// second makes it 2, which is at least 2, so the state moves to FEED_3.
					if (callNeeded == 0 || (++callCounter >= callNeeded)) state = TranStateNums.FEED_3;
				}
				break;
			
			case EnableAction.ENTITY_HARVEST :
				if (state == TranStateNums.HARVEST_2 || state == TranStateNums.HARVEST_FAIL)
				{
					callCounter++;
				}
				else if (state == TranStateNums.PET_2 || state == TranStateNums.PET_FAIL)
				{
					if (callNeeded == 0 || (++callCounter >= callNeeded)) state = TranStateNums.PET_3;
				}
				break;
			
			case EnableAction.ENTITY_GET_TARGET:
				// A tap is accepted on the step's own target, on a "chicken" in PET_1 or FEED_1,
				// or on a matching garden bed in HARVEST_1 and PLANTSEED_1.
				if (targetObject != null && go == targetObject) return true;
				if ((state == TranStateNums.PET_1 || state == TranStateNums.FEED_1))
				{
					if (go != null)
					{	
						EntityAnimal animal = go.GetComponent<EntityAnimal>();
						if (animal != null && animal.name == "chicken")
						{
							return true;
						}
					}
				}
				
				if ((state == TranStateNums.HARVEST_1 || state == TranStateNums.PLANTSEED_1))
				{
					if (go != null)
					{
						EntityGardenBed plant = go.GetComponent<EntityGardenBed>();
						// The XOR picks beds by step. In HARVEST_1 an "idle" bed gives true ^ true
						// = false and is refused, while a non-idle bed is accepted. In PLANTSEED_1
						// only "idle" beds give true.
						if (plant != null &&  plant.name == "garden_bed" && ((plant.currentState.name == "idle")^(state == TranStateNums.HARVEST_1)))
						{
							return true;
						}
					}
				}
				break;
			
			case EnableAction.ENTITY_SEED_SHOW :
				// Opening the seed menu moves each lesson's first step to its menu step.
				if (state == TranStateNums.HARVEST_1)
				{
					state = TranStateNums.HARVEST_2;
				}
				else if (state == TranStateNums.PLANTSEED_1)
				{
					state = TranStateNums.PLANTSEED_2;
				}
				else if (state == TranStateNums.BAKE_1A)
				{
					state = TranStateNums.BAKE_1B;
				}
				else if (state == TranStateNums.PET_1)
				{
					state = TranStateNums.PET_2;
				}
				else if (state == TranStateNums.FEED_1)
				{
					state = TranStateNums.FEED_2;
				}
				else if (state == TranStateNums.MAKEFOOD_1)
				{
					state = TranStateNums.BAKE_3;
				}
				break;
			
			case EnableAction.MOB_COME :
				if (state == TranStateNums.MOB_2)
				{
					state = TranStateNums.MOB_3;
				}
				
				break;
			
			
			
			case EnableAction.CAM_AT_PLACE :
				// While the camera follows the mob in MOB_2, arrival switches it to follow the mob
				// named "teacher".
				if (state == TranStateNums.MOB_2)
				{
					IsoCameraMove.follow(Mobs.getMob("teacher").gameObject);
				}
				break;
			
			
			
			
			
			case EnableAction.MENU_LEAVE_ACTIVE :
				if (state == TranStateNums.BAKE_3)
				{
					state = TranStateNums.BAKE_4;
				}
				break;
			
			case EnableAction.MENU_LEAVE_EMPTY :
				// Leaving the menu empty in a harvest, plant, pet or feed step moves to that
				// lesson's FAIL state, even when already in it. The FAIL case then runs again and
				// either retries or finishes.
				if (state == TranStateNums.HARVEST_2 || state == TranStateNums.HARVEST_FAIL)
				{
					state = TranStateNums.HARVEST_FAIL;
					return true;
				}
				if (state == TranStateNums.PLANTSEED_2 || state == TranStateNums.PLANTSEED_FAIL)
				{
					state = TranStateNums.PLANTSEED_FAIL;
					return true;
				}
				if (state == TranStateNums.PET_2 || state == TranStateNums.PET_FAIL)
				{
					state = TranStateNums.PET_FAIL;
					return true;
				}
				if (state == TranStateNums.FEED_2 || state == TranStateNums.FEED_FAIL)
				{
					state = TranStateNums.FEED_FAIL;
					return true;
				}
				
				
				
				break;
			
			case EnableAction.LEVELUP_HIDE :
				// Moves to the next enum value, so the level-up steps depend on the step declared
				// after each of them. It returns true even when nothing changes.
				if (state != TranStateNums.NONE) state++;
				return true;
			
			case EnableAction.ENTITY_PLACED_DOCK :
				if (state == TranStateNums.PETBUY_3)
				{
					state = TranStateNums.PETBUY_4;
				}
				break;
			
			
			case EnableAction.ENTITY_PLACED_BUILD :
				if (state == TranStateNums.BUILD_3)
				{
					state = TranStateNums.BUILD_4;
				}
				break;
			
			case EnableAction.ENTITY_TIMER_END :
				// Matched on the GameObject name in lower case, so "Food_Processor" also matches.
				if (go != null && go.name.ToLower() == "food_processor" && state == TranStateNums.BUILD_2)
				{
					state = TranStateNums.SHOW_BOX;
				}
				break;

			case EnableAction.ENTIY_SHOW_BOX :
				if (go != null && go.name.ToLower() == "food_processor" && state == TranStateNums.SHOW_BOX)
				{
					state = TranStateNums.END_FIRST_TRANING;
				}
				break;
			
			case EnableAction.ENTITY_BOOST :
				if (state == TranStateNums.BAKE_1B)
				{
					state = TranStateNums.MAKEFOOD_1;
				}
				else if (state == TranStateNums.BOOST_2)
				{
					state = TranStateNums.SHOW_BOX;
				}
				break;

			case EnableAction.ENTITY_DROP :
				// Dropping onto the bakery in BAKE_4 ends the baking lesson, just as the table
				// drop does in BAKE_1C.
				if (go.name == "bakery" && state == TranStateNums.BAKE_4)
				{
					state = TranStateNums.BAKE_2;
				}
				break;
			
			case EnableAction.ENTITY_DROP_TABLE :
				if (state == TranStateNums.BAKE_1C)
				{
					state = TranStateNums.BAKE_2;
				}
				break;
			
			case EnableAction.MOB_QUEST_OPEN :
				if (state == TranStateNums.MOB_3)
				{
					state = TranStateNums.MOB_4;
				}
				break;

			case EnableAction.MOB_SALE :
				if (state == TranStateNums.MOB_3 || state == TranStateNums.MOB_4)
				{
					state = TranStateNums.MOB_5;
				}
				break;
			
			case EnableAction.MOB_SMILE :
				if (state == TranStateNums.MOB_5)
				{
					state = TranStateNums.PET_1;
				}
				break;

			case EnableAction.CAR_SEND :
				if (state == TranStateNums.CAR_1 || state == TranStateNums.CAR_2)
				{
					state = TranStateNums.BUILD_1;
				}
				break;
			
			case EnableAction.CAR_DESK_OPEN :
				if(state == TranStateNums.CAR_1) state = TranStateNums.CAR_2;
				break;
			
			case EnableAction.CAR_CLICK :
				if(state == TranStateNums.CAR_1) state = TranStateNums.CAR_2;
				break;
			
			case EnableAction.SHOP_OPEN :
				// Chooses the shop page. ANIMAL is chosen only when SHOP_PAGE_SWITCH is enabled,
				// which inside the tutorial means PETBUY_1; every other step opens CRAFT.
				if(IsEnabled(EnableAction.SHOP_PAGE_SWITCH, "ANIMAL")) UIShop.instance.Show("ANIMAL");
				else UIShop.instance.Show("CRAFT");
				
				return true;
			
			case EnableAction.SHOP_PAGE_SWITCH :
				// go must carry the UIShop. The PETBUY_2 and BUILD_2 moves also check which page
				// is now showing.
				UIShop shop = go.GetComponent<UIShop>();
				if (shop)
				{
					if (state == TranStateNums.PETBUY_1)
					{
						state = TranStateNums.PETBUY_2;
					}
					else if (state == TranStateNums.PETBUY_2 && shop.currentPage == "ANIMAL")
					{
						state = TranStateNums.PETBUY_3;
					}
					else if (state == TranStateNums.BUILD_1)
					{
						state = TranStateNums.BUILD_2;
					}
					else if (state == TranStateNums.BUILD_2 && shop.currentPage == "CRAFT")
					{
						state = TranStateNums.BUILD_3;
					}	
				}
				break;
			
			case EnableAction.ENTITY_TIMER_SHOW :
				// Showing a timer moves from BOOST_1 to BOOST_2, and also ends BUILD_3 the same
				// way placing the building does.
				if (state == TranStateNums.BOOST_1)
				{
					state = TranStateNums.BOOST_2;
				}
				else if (state == TranStateNums.BUILD_3)
				{
					state = TranStateNums.BUILD_4;
				}
				break;
			
			case EnableAction.TRANING_OK :
				// Handles the window's OK event. It applies the checkpoint after a load, turns
				// both end states into LEVELUP_3, and otherwise steps to the next enum value.
				if (state == TranStateNums.TRANLOAD)
				{
					state = loadState;
				}
				else if (state == TranStateNums.END_FIRST_TRANING || state == TranStateNums.END_TRANING)
				{
					state = TranStateNums.LEVELUP_3;
				}
				else if (state != TranStateNums.NONE)
				{
					state++;
				}
				break;

			default:
				return true;

        }
        return false;
    }
    
    /// <summary>
    /// Ends the tutorial through the NONE case, which also enables input and shows the rate window.
    /// </summary>
    public static void Stop()
    {
        state = TranStateNums.NONE;
    }


	/// <summary>
	/// Camera-arrival handler subscribed by many steps. If a step set waitFlag, it draws one arrow
	/// at the arrived object's screen position plus shift, then clears both. It always disables
	/// input and unsubscribes itself, so one arrival removes one of the subscriptions added above.
	/// </summary>
	public static void AtPositionEvent(GameObject go, bool needShowMenu, bool pMoving)
	{
		if(TArrow.waitFlag && go != null)
		{
			List<Vector3> arrows = new List<Vector3>();
			arrows.Add(TArrow.WorldToScreenCoord(go.transform.position) + shift);
			shift = Vector3.zero;
			TArrow.PlayAnim(arrows, TAroowPos.top);

			TArrow.waitFlag = false;
		}
		
		Control.Disable();
		IsoCameraMove.cameraAtPosition -= AtPositionEvent;
	}

	
	/// <summary>
	/// True only while a cut-scene runs and the given entity equals the mob chosen for it.
	/// </summary>
	public static bool CatSceneActive(EntityBase currEntityBase)
	{
		return _catSceneActive && currEntityBase.Equals(mob);
	}

	public static StoryQuest CurrentQuest
	{
		get { return currentQuest; }
	}

	/// <summary>
	/// The quest and mob of the running cut-scene. PlayCatScene sets both and EndCatScene clears
	/// both.
	/// </summary>
	private static StoryQuest currentQuest;
	private static EntityMOBBase mob;

	/// <summary>
	/// Starts a story-quest cut-scene. It picks the quest giver's mob, aims the camera at the mob
	/// and follows it, and waits for MobAtPosition to play the scene on arrival. currentQuest is
	/// stored here so that handler can read it.
	/// </summary>
	public static void PlayCatScene(StoryQuest quest)
	{
		_catSceneActive = true;
		mob = FarmMobs.GetMobForCatScene(quest.questgiver);
		IsoCameraMove.SetTarget(mob.gameObject, false, false);
		IsoCameraMove.follow(mob.gameObject);
		IsoCameraMove.cameraAtPosition += MobAtPosition;
		currentQuest = quest;
	}

	/// <summary>
	/// Unsubscribes first, so it runs once per PlayCatScene. It then zooms the camera and hands the
	/// quest and mob to FarmMobs, but only if a mob was found.
	/// </summary>
	private static void MobAtPosition(GameObject go, bool needShowMenu, bool pMoving)
	{
		IsoCameraMove.cameraAtPosition -= MobAtPosition;
		IsoCameraZoom.instance.Zoom(false);
		if (mob == null) return;
		FarmMobs.PlayCatScene(currentQuest, mob);
	}

	/// <summary>
	/// Clears the flag even when no mob was chosen. With a mob, it restores the zoom, stops
	/// following, releases the mob and forgets the quest.
	/// </summary>
	public static void EndCatScene()
	{
		_catSceneActive = false;
		if (mob == null) return;
		IsoCameraZoom.instance.OldZoom();
		IsoCameraMove.follow(null);
		FarmMobs.MobForEndCatScene(mob);
		mob = null;
		currentQuest = null;
	}

}
