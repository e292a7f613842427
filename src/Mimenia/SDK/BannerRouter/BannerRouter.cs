/*
 * Keeps one live banner service that gathers usage events, posts them to a server and turns the
 * reply into downloaded banner pictures. Awake fixes the singleton and server address. Start
 * restores the cached file list from PlayerPrefs and queues a FIRST or LOGIN event. Events wait in
 * a static dictionary and go out 10 seconds after the last one, at once on a click, or when the
 * object is disabled. A reply longer than five characters becomes the config file and is parsed as
 * a tab-separated table into picture files. Pictures that finish loading are published through
 * banners and Updated.
 */
namespace Mimenia.SDK.BannerRouter
{
	using UnityEngine;
	using System.Collections;
	using System.Collections.Generic;
	using Mimenia.SDK.Networking;
	using System;
using Mimenia.SDK.Tools;

public class BannerRouter : MonoBehaviour {

		public static BannerRouter instance;

        private FileLoader files;
        private List<LoadedFile> _banners = new List<LoadedFile>();

		private bool isFirstLoad = true;


		private static string serverAddress = string.Empty;

        void Awake()
        {
			// A later copy destroys its own GameObject, so the first component keeps serving the
			// static members.
			if(instance == null)
            {
				instance = this;

				// The same address receives event posts and is the prefix FileLoader.loader puts
				// before relative file URLs.
				serverAddress = BannerRouterConfig.serverURL+Game.platform+"/"+CurrentBundle.identifier+"/index2.php";
                files = new FileLoader(BannerRouterConfig.folderName, this, serverAddress);
            }
            else
            {
                Destroy(gameObject);
            }
        }

        private LoadedFile config;

        void Start()
        {
            // Restoring first puts the saved config entry in the list, so getFile finds it by name
            // and type instead of creating an empty one.
            Deserialize();

            config = files.getFile("config", FileType.SETTINGS);

            if (isFirstLoad)
            {
                SetEvent(RouterEvent.FIRST);
            }
            else
            {
                SetEvent(RouterEvent.LOGIN);
            }
        }

        void OnDisable()
        {
            // Flushes any queued events at once; a destroyed duplicate is not the instance and
            // sends nothing.
            if (instance == this) SetEvent(RouterEvent.NONE);
        }

		private static Dictionary<RouterEvent, string> _events = new Dictionary<RouterEvent,string>();

		public static List<LoadedFile> banners { 
			get {
                if (instance == null) return null;

				// On an empty list, pictures already loaded from disk are collected first, so
				// callers can get banners before any server reply.
				if(instance._banners == null || instance._banners.Count < 1)
				{
					instance.CheckChangesWhenLoaded(true);
				}
				return instance._banners;
			}
		}

        public static void click(LoadedFile pFile)
        {
			// The checksum identifies the clicked banner, and the event is posted before the link
			// opens.
			SetEvent (RouterEvent.CLICK, pFile.check);
			
			Application.OpenURL (pFile.link);
        }

		public static void SetEvent(RouterEvent pEvent, string pValue = "")
        {
            if (instance == null) return;

            // Cancelling the pending send means a burst of events produces one request 10 seconds
            // after the last of them.
            if (_coroutine != null)
            {
                instance.StopCoroutine(_coroutine);
                _coroutine = null;
            }
            if (pEvent == RouterEvent.NONE)
            {
                if(_events.Count > 0)
                {
					makeRequest();

					_events.Clear();
                }
            }
            else if (pEvent == RouterEvent.CLICK)
            {
                _events.Replace(pEvent, pValue);
				makeRequest();
                _events.Clear();
            }
            else
            {
				
                _events.Replace(pEvent, pValue);
				// Only this delayed path keeps events after a failed post, because send clears
				// them only on success.
				_coroutine = instance.StartCoroutine(send(10.0f));
            }
        }

		public static Action<bool> Updated;

        /// <summary>
        /// Matches cells to header names by trimmed, case-insensitive text and ignores unknown
        /// columns. A row is used only when name, checksum, link and art are all present and the
        /// checksum is a valid file name; otherwise no file is marked actual for it.
        /// </summary>
        private void prepareFile(string[] columns, string[] data)
        {
            string _name = string.Empty;
            string _checksum = string.Empty;
            string _link = string.Empty;
            string _art = string.Empty;
            string _percent = string.Empty;
            LoadedFile file;

            if (columns != null && data != null && columns.Length == data.Length)
            {
                for (int i=0;i<columns.Length;i++)
                {
                    switch (columns[i].Trim().ToLower())
                    {
                        case "name":
                            _name = data[i].Trim();
                            break;
                        case "checksum":
                            _checksum = data[i].Trim();
                            break;
                        case "link":
                            _link = data[i].Trim();
                            break;
                        case "art":
                            _art = data[i].Trim();
                            break;
                        case "perc":
                            _percent = data[i].Trim();
                            break;
                    }
                }
            }
            else if(data != null && data.Length > 0)
            {
                string joined = string.Empty;
                bool anyValue = false;
                foreach(string t in data)
                {
                    joined += t + "|";
                    if(!string.IsNullOrEmpty(t))
                    {
                        anyValue = true;
                    }
                }
                if (anyValue)
                {
                    Debug.LogError("error parcing " + joined);
                }
                return;
            }

			if (!string.IsNullOrEmpty (_name))
			{
				if (!string.IsNullOrEmpty (_checksum) && IsFileName (_checksum))
				{
					if (!string.IsNullOrEmpty (_link))
					{
						if (!string.IsNullOrEmpty (_art))
						{
							// Records are looked up and named by checksum, which is also their
							// file name on disk, so a new checksum yields a new record.
							file = files.getFile (_checksum, FileType.PICTURE);
	                        // A new record has an empty check, so it is cleared and pointed at the
	                        // art URL; an unchanged one keeps its downloaded image.
	                        if (file.check != _checksum)
	                        {
								file.Clear();
	                            file.url = _art;
	                        }
							file.name = _checksum;
							file.link = _link;
							file.check = _checksum;
							file.SetValue (FileParam.EVENT, _name);
							if(!string.IsNullOrEmpty(_percent))
							{
								file.SetValue (FileParam.PERCENT, _percent);
							}
							file.fileActual = true;
						}
					}
				}
			}
        }

        /// <summary>
        /// The checksum becomes part of resourcePath, so dot names and characters invalid in file
        /// names are rejected.
        /// </summary>
        private static bool IsFileName(string pName)
        {
            return pName != "." && pName != ".."
                && pName.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) < 0;
        }

        /// <summary>
        /// Order matters: all files are marked stale, each valid row marks its file actual, every
        /// file left stale is cleared and removed, and only then are missing files downloaded.
        /// </summary>
        private void WhenConfigFileLoaded()
	    {
            files.Actualize(false);

            var lines = config.asString.Split('\n');
            string[] columnnames = null;
            foreach (var line in lines)
            {
                string[] columns = line.Split('\t');

                if (columnnames == null)
                {
                    columnnames = columns;
                }
                else
                {
                    prepareFile(columnnames, columns);
                }
            }

            files.DelNonActual();
            // UpdateFiles calls back at the start and after each finished pass; the direct call
            // below picks up pictures already on disk.
            files.UpdateFiles(CheckChangesWhenLoaded);
            CheckChangesWhenLoaded(false);
        }

        /// <summary>
        /// Adds each loaded picture not yet listed, raises Updated only when something was added,
        /// and saves the file list to PlayerPrefs in every case.
        /// </summary>
        private void CheckChangesWhenLoaded(bool isFinished)
		{
			bool hasChanges = false;
			foreach(LoadedFile file in files.files)
			{
				if(file.type == FileType.PICTURE && file.loaded && !_banners.Contains(file))
				{
					_banners.Add(file);
					hasChanges = true;
				}
			}
			
			if(hasChanges && Updated != null)
			{
				Updated(true);
			}

            Serialize();
        }

        void Serialize()
        {
            JSONObject _data = new JSONObject();

            _data.AddField("list", files.Serialize());

            PlayerPrefs.SetString(BannerRouterConfig.folderName, _data.print());
        }

        void Deserialize()
        {
            string _stringdata = (PlayerPrefs.HasKey(BannerRouterConfig.folderName) ? PlayerPrefs.GetString(BannerRouterConfig.folderName) : string.Empty);
			// No stored data means a first run on this device, which Start reports as FIRST.
			isFirstLoad = string.IsNullOrEmpty (_stringdata);

            if (!string.IsNullOrEmpty(_stringdata))
            {
                JSONObject _data = new JSONObject(_stringdata);
                
                if(_data != null)
                {
                    if (_data.HasField("list"))
                    {
                        files.Deserialize(_data["list"].str);
                    }
                }
            }
        }


		private static Coroutine _coroutine = null;
		
		private static string StringEvents {
			get {
                string strings = string.Empty;
                foreach (KeyValuePair<RouterEvent, string> _event in _events)
                {
                    // Each event becomes its kind's byte value, a bar, its value and a caret; kind
                    // 2 with value abc gives 2|abc^.
                    strings += ((byte)_event.Key).ToString() + "|" + _event.Value + "^";
                }
                return strings;
            }
		}

		/// <summary>
		/// Posts device id, queued events, lower-case language and app version as a form; only send
		/// waits for the result.
		/// </summary>
		private static WWW makeRequest()
		{
			WWWForm _form = new WWWForm();
			
			_form.AddField("udid", SystemInfo.deviceUniqueIdentifier);
			_form.AddField("event", StringEvents);
			_form.AddField("lang", Language.CurrentLanguage.ToString().ToLower());
			_form.AddField("ver", CurrentBundle.version);
			 
			return new WWW(serverAddress, _form);
		}
 

		private static IEnumerator send(float waitTime)
		{
			if(waitTime > 0)
			{
				yield return new WaitForSeconds(waitTime);
			}

			var www = makeRequest();
			
			yield return www; 

            while (!www.isDone && string.IsNullOrEmpty(www.error))
            {
                yield return null;
            }

			if(string.IsNullOrEmpty(www.error)){

				// Events are cleared only after a successful post, so failed ones go out again
				// with the next request.
				_events.Clear();

				
				// A reply of five characters or fewer leaves the current config in place; a longer
				// one is saved to disk through asString, then parsed.
				if(!string.IsNullOrEmpty(www.text) &&  www.text.Length > 5) {

					instance.config.asString = www.text;

					instance.WhenConfigFileLoaded();
                }	
				
			}
			
			_coroutine = null;
		}
	}
}
