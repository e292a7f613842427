/*
 * Quest dialog for a mob that shows what it wants, how many the player has, the reward and an
 * animated preview. Init opens the window and fills it from the entity's current state, and
 * ShowMobsPrefab reuses or builds a clone for the preview. While open, the window listens for the
 * end of a recipe drag, which completes the quest through sendMob. The No button cancels the quest
 * and Wait just closes; OnClose removes those listeners and re-enables input.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using System;

public class UIMobs : WindowBase {
	
	public static UIMobs instance;
	
	[NonSerialized]
	public EntityBase es;
	public UIMobItem needItem;
	public Text count;
	public Text dialogText;
	public Text dialogName;
	public Text reward;
	public Text butWait;
	public Text butRej;
	public Button NoButton;
	public Button WaitButton;
    public Text timeLabel;
    public Text timeName;
	public ExpSlider slider;
	public GameObject timer;
	
	public Transform mobParent;

    List<GameObject> allMobs = new List<GameObject>();

    List<SituationView> animViews = new List<SituationView>();

    Coroutine animRoutine;
	
	protected override void Awake()
	{
		instance = this;
	}
	
	public void Init(EntityBase pEntity)
	{
		Open();
		es = pEntity;
		// Only the first required item is shown; a state requiring nothing leaves the request,
		// buttons and preview untouched.
		if (es.currentState.requiredItems.Length > 0)
        {
            // Tourists cannot be refused: No hides and a countdown from EntityWharf shows instead.
            if (es.GetType() == typeof(EntityTourist))
            {
                NoButton.gameObject.SetActive(false);
                timer.SetActive(true);
                timeName.text = Language.GetValue("TIME_TO_ESCAPE");

                StartCoroutine(SetTimer());
            }
            else
            {
			    NoButton.gameObject.SetActive(true);
                timer.SetActive(false);
			    butRej.text = Language.GetValue("MOB_NOPE");
            }
			
			ItemPrice price = es.currentState.requiredItems[0];
			int itemCount = PlayerItems.itemCount(price.typeName);
			
			dialogText.text = Language.GetValue("DIALOG_" + es.name);
			dialogName.text = Language.GetValue("NAME_" + es.name);
            butWait.text = Language.GetValue("MOB_WAIT");

            needItem.Clear();
            needItem.ParentEntity = es;
			needItem.image.sprite = Sprites.GetSpriteByName(price.typeName);
			// Having 3 of 5 shows "3 /5" in the bad colour; the good colour needs owned at least
			// equal to required.
			count.text = itemCount + " /" + price.count;
			count.color = price.count <= itemCount ? UIItems.GoodColor : UIItems.BadColor;
            ShowMobsPrefab(pEntity);
		}
		if (es.currentState.dropItems.Length > 0) {
			reward.text = es.currentState.dropItems[0].maxCount.ToString();
		}
	}

    public void CancelQuest()
	{
		if (es && es.GetComponent<EntityMOBBase>())
		{
            es.GetComponent<EntityMOBBase>().CancelQuest();
		}
		Close();
	}
	
	public override void OnOpen()
	{
        Control.Disable();
        Traning.changeState(EnableAction.MOB_QUEST_OPEN, null);
		NoButton.onClick.AddListener(CancelQuest);
        WaitButton.onClick.AddListener(delegate { Close();});
        // Static event, so it is removed again in OnClose to keep a closed window from reacting to
        // drags.
        UIItemDrag.onRecipeDragEnd += OnRecipeDragEnd;

	    base.OnOpen();
	}

	public void sendMob() {
        Traning.changeState(EnableAction.MOB_SALE, null);

	    if (es)
        {
            es.gameObject.GetComponent<EntityMOBBase>().execQuest(false);
            // Cleared so a later CancelQuest in this window does not touch the finished mob.
            es = null;
	    }
        Close();
	}

    private void OnRecipeDragEnd()
    {
        sendMob();
    }

    public override void OnClose()
	{
		WaitButton.onClick.RemoveAllListeners();
		NoButton.onClick.RemoveAllListeners();
        UIItemDrag.onRecipeDragEnd -= OnRecipeDragEnd;

		Control.Enable();

	    base.OnClose();
	}

    private void HideMobsPrefabs()
    {
        foreach (GameObject go in allMobs)
        {
            go.SetActive(false);
        }
    }
	
	public IEnumerator PlayAnim(EntityMOBBase mob)
    {
        while (true)
        {
            foreach (SituationView view in animViews)
            {
                mob.playAnimation(view.views[0]);
                // Loops until stopped: each chosen situation plays its first view, then waits its
                // PlayTime plus half a second.
                yield return new WaitForSeconds(view.PlayTime + 0.5f);
            }
        }
    }
	
	private void PlayMobAnim(GameObject body)
    {
		EntityMOBBase mob = body.GetComponent<EntityMOBBase>();

		if (mob)
		{
			mob.enabled = true;
		}
		
		StatePlayer state = body.GetComponentInChildren<StatePlayer>();
		if (state)
		{
			state.enabled = true;
		}
		Animator anim = body.GetComponentInChildren<Animator>();

		if (anim)
		{
			anim.enabled = true;
		}
		
		// Only one animation loop runs at a time; the previous preview's loop is stopped first.
		if (animRoutine != null)
			StopCoroutine(animRoutine);

	    animViews.Clear();
        SituationView[] views = mob.GetStateByName("wait").situations;

        foreach (SituationView view in views)
        {
            // Keeps the joy and stay situations of the wait state and puts hail first: [stay_1,
            // hail, joy, walk] becomes [hail, stay_1, joy].
            if ((view.name == "joy") || (view.name == "stay_1") || (view.name == "stay_2"))
            {
                animViews.Add(view);
            }
            else if (view.name == "hail")
            {
                animViews.Insert(0,view);
            }
        }

        if (animViews.Count > 0)
        {
            animRoutine = StartCoroutine(PlayAnim(mob));
        }
	}
	
	private void ShowMobsPrefab(EntityBase pEntity)
    {
	    HideMobsPrefabs();
		// Clones are cached by entity name, so each mob type is instantiated once and later shown
		// again; all others stay hidden.
		foreach (GameObject tempBody in allMobs)
        {
            if (pEntity.name == tempBody.name)
            {
                tempBody.SetActive(true);
                PlayMobAnim(tempBody);
                return;
            }
        }
        LoadMobImage(pEntity);
    }
	
	private void LoadMobImage(EntityBase pEntity)
	{
		// The clone is a full copy of the world entity, so its movement, badge, mob logic, state
		// player and animator are switched off before it is displayed.
		GameObject body = Instantiate(pEntity.gameObject);
		
		Pather pather = body.GetComponent<Pather>();
		if (pather)
		{
			pather.enabled = false;
		}
		
		Bage bage = body.GetComponent<Bage>();
		if (bage)
		{
			bage.enabled = false;
            bage.switchIconsOff();
		}
		
		EntityMOBBase mob = body.GetComponent<EntityMOBBase>();
		if (mob)
		{
			mob.enabled = false;	
		}
		
		StatePlayer state = body.GetComponentInChildren<StatePlayer>();
		if (state)
        {
            state.enabled = false;
            state.transform.localPosition = Vector3.zero;
            state.transform.localScale = Vector3.one;
		    state.transform.rotation = Quaternion.identity;
        }

		Animator anim = body.GetComponentInChildren<Animator>();
		if (anim)
		{
			anim.enabled = false;
		}
		
		body.transform.SetParent(mobParent);
        // Layer 5 is set on the root and every child, including inactive sprite renderers, so the
        // whole clone shares the root's layer.
        body.layer = 5;
		
		Transform[] trChilds = body.GetComponentsInChildren<Transform>();
		SpriteRenderer[] rnChilds = body.GetComponentsInChildren<SpriteRenderer>();
		
		foreach (Transform curT in trChilds)
		{
			curT.gameObject.layer = 5;

		    SpriteRenderer[] currentRenders = curT.GetComponentsInChildren<SpriteRenderer>(true);

            foreach (SpriteRenderer sr in currentRenders)
            {
                sr.gameObject.layer = 5;

                SpriteRenderer[] allRend = sr.GetComponentsInChildren<SpriteRenderer>(true);

                foreach (SpriteRenderer arend in allRend)
                {
                    arend.gameObject.layer = 5;
                }
            }
		}
		
        body.name = pEntity.name;
        body.transform.localPosition = Vector3.zero;
        // Sprite-based clones are shrunk to 0.35 scale; others keep full size.
        body.transform.localScale = rnChilds.Length > 0 ? Vector3.one*0.35f : Vector3.one;
        body.transform.rotation = Quaternion.identity;

        
        // Turns the mob, state player and animator back on for the preview and starts its
        // animation loop.
        PlayMobAnim(body);

        allMobs.Add(body);
	}

    private IEnumerator SetTimer()
    {
        // Refreshes every frame while the component is enabled; percent 40 gives a slider value of
        // 0.4.
        while (enabled)
        {
            timeLabel.text = EntityWharf.instance.timeToReady();
            slider.value = EntityWharf.instance.percent / 100f;

            yield return null;
        }
    }
}
