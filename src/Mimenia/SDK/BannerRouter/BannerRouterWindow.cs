/*
 * Shows one banner chosen at random by weight, choosing again each time BannerRouter reports new
 * banners while the window is open. Every shown banner is reported to BannerRouter as a SHOWB
 * event with its checksum. The window subscribes to Updated on open and unsubscribes on close.
 */
namespace Mimenia.SDK.BannerRouter
{
	using UnityEngine;
    using System.Collections.Generic;
    using Networking;
    using Mimenia.SDK.Tools;

    public class BannerRouterWindow : WindowBase
    {
        private List<LoadedFile> banners;

        protected override void Awake()
        {
            base.Awake();
        }

        public override void OnOpen()
        {
            base.OnOpen();
            BannerRouter.Updated += UpdateBanners;
            UpdateBanners(true);
            // Without any banner list or pick, the app is asked to quit and the window closes.
            if (banners == null || myFile == null)
            {
                NativeTools.QuitApplication();
                Close(false);
            }
        }

        public BannerButton bannerButton;
        protected LoadedFile myFile;

        public int maxBannersCount = 6;

        /// <summary>
        /// Random.Range gives 0 to 99, and the first file whose running PERCENT total reaches that
        /// roll wins; with percents 30 and 50, a roll of 40 picks the second. Rolls above the total
        /// return the file with the highest percent, and an empty list gives null.
        /// </summary>
        LoadedFile RandomFile
        {
            get
            {
                int random = Random.Range(0, 100);
                int prev = 0;

                LoadedFile _lastFile = null;

                foreach (LoadedFile file in banners)
                {
                    int percent = file.GetIntValue(FileParam.PERCENT);
                    if (_lastFile == null || percent > _lastFile.GetIntValue(FileParam.PERCENT))
                    {
                        _lastFile = file;
                    }

                    prev += percent;
                    if (prev >= random)
                    {
                        return file;
                    }
                }
                return _lastFile;
            }
        }

        private void UpdateBanners(bool hasNew)
        {
            banners = BannerRouter.banners;
            if(banners == null) return;
            myFile = RandomFile;
            if (myFile == null) return;
            BannerRouter.SetEvent(RouterEvent.SHOWB, myFile.check);
            bannerButton.init(myFile);
        }

		public override void OnClose () {
			base.OnClose ();
			BannerRouter.Updated -= UpdateBanners;
		}
	}
}
