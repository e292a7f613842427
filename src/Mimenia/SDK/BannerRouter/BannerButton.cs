namespace Mimenia.SDK.BannerRouter
{
	using UnityEngine;
	using UnityEngine.UI;
	using Networking;

	/// <summary>
	/// Shows one loaded banner picture; a tap reports the click and opens the banner's link.
	/// </summary>
	public class BannerButton : MonoBehaviour
	{
		public RawImage image;
		public Button button;

		public void init(LoadedFile pFile)
		{
			image.texture = pFile.asTexture;
			button.onClick.RemoveAllListeners();
			button.onClick.AddListener(() => BannerRouter.click(pFile));
		}
	}
}
