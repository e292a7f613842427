/*
 * Quit confirmation window whose buttons are wired in Awake: close just closes it, quit closes it
 * and then calls NativeTools.QuitApplication, and more calls CBArcher.ShowMore. Opening first
 * sends RouterEvent.SHOWB with an empty string to BannerRouter, then runs the base open.
 */
using UnityEngine;
using UnityEngine.UI;

using Mimenia.SDK.BannerRouter;
using Mimenia.SDK.LogService;
using Mimenia.SDK.Tools;

public class UIQuitGame : BannerRouterWindow
{
	public Button CloseButton;
	public Button MoreButton;
	public Button QuitButton;

	protected override void Awake()
	{
		CloseButton.onClick.AddListener(() => Close(false));
		QuitButton.onClick.AddListener(Quit);
		MoreButton.onClick.AddListener(More);
	}

	private void Quit()
	{
		Close(false);
		NativeTools.QuitApplication();
	}

	System.Collections.IEnumerator Closer()
	{
		yield return new WaitForSeconds(1);

		NativeTools.QuitApplication();
	}

	private void More()
	{
		CBArcher.ShowMore();
	}

	public override bool Open()
	{
		return base.Open();
	}

	public override void OnOpen()
	{
		BannerRouter.SetEvent(RouterEvent.SHOWB, string.Empty);
		base.OnOpen();
	}
}
