/*
 * Shows a tappable notification panel fronted by a bee or an ostrich picked at random, whose
 * animator loops a greeting clip and then an idle clip. panel.enabled serves as a pending flag:
 * ShowParrot sets it and HideAll clears it. The panel's active state follows UI windows, so it
 * hides whenever a window opens. When windows close it comes back only if still pending and
 * Profile.MyFarm holds. Tapping it hides everything and calls
 * StoryList.instance.activatePending().
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.EventSystems;

public class UIQuestsNotification : MonoBehaviour, IPointerDownHandler 
{
	[SerializeField] private Animator _beeAnimator;
	[SerializeField] private Animator _ostrichAnimator;
	private Animator currentAnimator;
	
	[SerializeField] private float animDelay = 8f;
	
	[SerializeField] private Image panel;
	
	public static UIQuestsNotification Instance;

	void StartParrotRandomAnimation()
	{
         currentAnimator.CrossFade("pchela_privet", 0);
	}

	/// <summary>
	/// Each cycle lasts 1.5 s plus animDelay, 9.5 s at the default of 8.
	/// </summary>
	IEnumerator UpdateParrotAnimation()
	{
		while(true)
		{
			StartParrotRandomAnimation();
			
			yield return new WaitForSeconds(1.5f);
			
			currentAnimator.CrossFade("pchela_stoit", 0);
			
			yield return new WaitForSeconds(animDelay);
		}
	}

	public void ShowParrot()
	{
		panel.gameObject.SetActive(!UIManager.Instance.AnyWindowsOpened());

		panel.enabled = true;
		// Random.Range with integer bounds excludes the upper one, so it returns 0 or 1 and each
		// animal is picked about half the time.
		bool showBee = Random.Range(0, 2)>0;
		_beeAnimator.gameObject.SetActive(showBee);
		_ostrichAnimator.gameObject.SetActive(!showBee);
		currentAnimator = showBee ? _beeAnimator : _ostrichAnimator;
		StopAllCoroutines();
		StartCoroutine(UpdateParrotAnimation());
	}
	
	public void HideAll()
	{
		panel.gameObject.SetActive(false);
		panel.enabled = false;
		panel.gameObject.SetActive(false);
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		Control.GUIClick = true;
		HideAll();
		StoryList.instance.activatePending();
	}

	void Awake()
	{
		Instance = this;
	}

	void GUIManager_OnWindowClosed(WindowBase obj = null)
	{
		if (UIManager.Instance.AnyWindowsOpened()) return;

		if (panel.enabled && Profile.MyFarm)
		{
			panel.gameObject.SetActive(true);
		}
	}

	void GUIManager_OnWindowOpened(WindowBase obj = null)
	{
		panel.gameObject.SetActive(false);
	}

	void Start()
	{
		UIManager.OnWindowOpened += GUIManager_OnWindowOpened;
		UIManager.OnWindowClosed += GUIManager_OnWindowClosed;
		Game.gameLoaded += delegate
		{
			if (!Profile.MyFarm)
			{
				GUIManager_OnWindowOpened();
			}
			else
			{
				GUIManager_OnWindowClosed();
			}
		};
	}

}
