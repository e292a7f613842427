/*
 * One row in the quest list: shows a quest's icon and a done, new or updated marker. It can slide
 * to a new vertical position and show a three-second speech bubble. Init binds the quest and
 * resets the progress baseline. Check, called by the list's polling loop, compares the quest's
 * total progress with the last value seen. Clicking opens the quest window for this quest.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIQuestsListItem : UIItems, IPointerClickHandler
{

    public Image done;
    public Image update;
    public GameObject isNew;
    public Image face;
    public Image shadow;
    public Text text;
    public GameObject bubble;

    bool moving;
    float step
                ;
    public StoryQuest quest;
    public int prognum;
    Vector3 _moveTo = Vector3.zero;
    /// <summary>
    /// Seconds left on the bubble; set to 3 by PlayBubble and counted down in Update.
    /// </summary>
    float time = -1;

    public void moveTo(int pPos)
    {
        _moveTo.x = 0;
        _moveTo.y = pPos;
        _moveTo.z = 0;
        // The step per frame is sized so the move takes about half a second at the current frame
        // time. A distance of 100 at 0.02 s per frame gives a step of 4, about 25 frames.
        step = (transform.localPosition.y - pPos) * Time.deltaTime / 0.5f;
        if (step < 0)
        {
            step = -step;
        }
        moving = true;
    }

    void Update()
    {
        if (moving)
        {
            transform.localPosition = Vector3.MoveTowards(transform.localPosition, _moveTo, step);
            // Snaps to the target once within 0.1 units so floating-point error cannot leave it
            // moving.
            if (Vector3.SqrMagnitude(transform.localPosition - _moveTo) < 0.01f)
            {
                moving = false;
                transform.localPosition = _moveTo;
                _moveTo = Vector3.zero;
            }
        }
        else if(bubble.gameObject.activeInHierarchy && time > 0)
        {
            time -= Time.deltaTime;
            if (time < 0)
            {
                HideBubble();
                Init(quest);
            }
        }
    }

    void HideBubble()
    {
        bubble.SetActive(false);
        Traning.EndCatScene();
    }

    public void Init(StoryQuest inQuest)
    {
        if (inQuest == null)
        {
            return;
        }
        StopAllCoroutines();
        shadow.enabled = false;
        quest = inQuest;
        quest.progress = false;
        // Uses the first request's icon, so the quest needs at least one request.
        face.sprite = Sprites.GetSpriteByName(quest.request[0].getIcon());
        prognum = -1;
        Check();
    }

    public void PlayBubble()
    {
        done.enabled = false;
        update.enabled = false;
        isNew.SetActive(false);
        face.sprite = Sprites.GetSpriteByName(quest.questgiver + "_small");
        text.text = Language.GetValue("SQ_" + quest.name.ToUpper());
        bubble.gameObject.SetActive(true);
        time = 3;
    }

    public void Check()
    {
        if (!Profile.MyFarm)
        {
            return;
        }
        // Markers are not updated while the bubble is showing, so they stay hidden under it.
        if (quest == null || bubble.gameObject.activeSelf)
        {
            return;
        }
        int totalProgress = quest.totalProgress();
        // A change in total progress is flagged only after a first reading exists. The -1 left by
        // Init or zeroProgress only records the baseline.
        if (totalProgress != prognum && prognum >= 0)
        {
            quest.progress = true;
        }
        prognum = totalProgress;
        // Marker priority: done, then new, then updated, then none.
        if (quest.checkDone())
        {
            update.enabled = false;
            isNew.SetActive(false);
            done.enabled = true;
        }
        else if (!quest.seen)
        {
            isNew.SetActive(true);
            done.enabled = false;
            update.enabled = false;
        }
        else if (quest.progress)
        {
            update.enabled = true;
            isNew.SetActive(false);
            done.enabled = false;
        }
        else
        {
            done.enabled = false;
            update.enabled = false;
            isNew.SetActive(false);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        Control.GUIClick = true;
        GUID.instance.facedQList.init();
        UIManager.Instance.GetWindow<UIQuests>().Init(quest);
        HideBubble();
    }

    public void SetShadow(StoryQuest pQuest)
    {
        // Shades every row except the one for the given quest.
        shadow.enabled = quest != pQuest;
    }
}
