/*
 * Keeps a list of LoadedFile records cached under the app's persistent data folder and fetches
 * their contents from a server. getFile finds or creates a record, while Actualize and
 * DelNonActual prune records that a new listing no longer names. UpdateFiles downloads every
 * unloaded record one after another through the loader coroutine, which runs on the owning
 * MonoBehaviour. Serialize and Deserialize carry the record list as a JSON array string.
 */
namespace Mimenia.SDK.Networking
{
	using UnityEngine;
	using System.Collections;
	using System.Collections.Generic;
	using Mimenia.SDK.Plugins;
    using System;
    using System.IO;

    public class FileLoader : ISerializable<string>
    {
        readonly string baseFolder = "/Loaded/";
        string folder = string.Empty;

        public List<LoadedFile> files = new List<LoadedFile>();
		private string serverURL = string.Empty;
		private MonoBehaviour owner;

		public FileLoader(string pFolder, MonoBehaviour pOwner, string pServerURL)
		{
			owner = pOwner;
			if(!string.IsNullOrEmpty(pFolder))
			{
				folder = pFolder;
			}

			serverURL = pServerURL;
		}

        public string basePath
        {
            get
            {
                // For folder abc this gives the persistent data path plus /Loaded/abc; an empty or
                // null folder leaves it ending in /Loaded/.
                return Application.persistentDataPath + baseFolder + folder;
            }
        }

		/// <summary>
		/// Matches on both type and name; when nothing matches, a new record is created, added and
		/// marks the list changed, so a lookup can grow the list.
		/// </summary>
		public LoadedFile getFile(string pName, FileType pType = FileType.PICTURE)
		{
			foreach(LoadedFile file in files)
			{
				if(file.type == pType && file.name == pName)
				{
					return file;
				}
			}

			LoadedFile created = LoadedFile.Create(pName, basePath, pType);
			files.Add(created);
			changed = true;

			return created;
		}

        /// <summary>
        /// Restored records are appended without checking for an existing record of the same name.
        /// </summary>
        private void addFile(JSONObject data)
		{
            LoadedFile created = LoadedFile.Create(string.Empty, basePath, FileType.NONE);
            created.Deserialize(data);
            files.Add(created);
            changed = true;
        }

		public void DownloadFile(LoadedFile pFile, System.Action<bool> loaded = null)
		{
			owner.StartCoroutine(loader(pFile, loaded));
		}

        private List<LoadedFile> needUpdate;
        /// <summary>
        /// The callback is kept for later passes and called on every pass, with true only when
        /// nothing was left to queue.
        /// </summary>
        public void UpdateFiles(System.Action<bool> pIsDone = null)
        {
            if(pIsDone != null)
            {
                _isDone = pIsDone;
            }

            foreach(LoadedFile file in files)
            {
                if (!file.loaded)
                {
                    if (needUpdate == null) needUpdate = new List<LoadedFile>();
                    needUpdate.Add(file);
                }
            }

            bool done = needUpdate == null || needUpdate.Count < 1;
            if (needUpdate != null && needUpdate.Count > 0)
            {
                // Each finished download calls WhenLoaded, which starts the next one; an empty
                // queue calls UpdateFiles again, so records still unloaded are queued once more.
                WhenLoaded(true);
            }

            if (_isDone != null)
            {
                _isDone(done);
			}
        }

        void WhenLoaded(bool isLoaded)
        {
            if(needUpdate.Count > 0)
            {
                // Takes the front record; the previous result only selects the wait argument
                // passed to loader.
                LoadedFile file = needUpdate[0];
                needUpdate.Remove(file);
                if (isLoaded)
                {
                    owner.StartCoroutine(loader(file, WhenLoaded, 1.0f));
                }
                else
                {
                    owner.StartCoroutine(loader(file, WhenLoaded, ServerConfig.REPEAT_TIMEOUT));
                }
            }
            else
            {
                UpdateFiles();
            }
        }

        IEnumerator loader(LoadedFile pFile, System.Action<bool> loaded = null, float waitTime = 0.0f)
		{
            float loadingTime = 0.0f;

            // No url means serverURL plus fileName, a url without http is relative to serverURL,
            // and any other url is used as is.
            string url = pFile.url;
            if(string.IsNullOrEmpty(url))
            {
                url = serverURL + pFile.fileName;
            }
            else if(!url.Contains("http"))
            {
                url = serverURL + url;
            }

            // Appending the current tick count gives each request a distinct URL, so HTTP caches
            // do not answer with an older copy.
            if (url.Contains("?"))
            {
                url += "&rand=" + System.DateTime.Now.Ticks;
            }
            else
            {
                url += "?rand=" + System.DateTime.Now.Ticks;
            }
			WWW www = new WWW (url);
			yield return www;

            // Polls in 0.5 second steps up to ServerConfig.LOADING_TIMEOUT seconds, or until an
            // error shows.
            while (!www.isDone && loadingTime < ServerConfig.LOADING_TIMEOUT && string.IsNullOrEmpty(www.error))
            {
                loadingTime += 0.5f;
                yield return new WaitForSeconds(0.5f);
            }

            // On error the callback is delayed 5 seconds and gets false; on success pictures go to
            // asTexture and other types to asString, both of which write to disk.
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.LogError (www.error);
                yield return new WaitForSeconds(5.0f);

                if(loaded != null) loaded(false);
            }
            else
            {
                if (pFile.type == FileType.PICTURE)
                {
                    pFile.asTexture = www.texture;
                }
                else
                {
                    pFile.asString = www.text;
                }
                if(loaded != null) loaded(true);
            }
            www.Dispose();
		}

        /// <summary>
        /// WhenConfigFileLoaded passes false to mark every record stale before a new listing marks
        /// the named ones actual.
        /// </summary>
        public void Actualize(bool pActual)
        {
            foreach(LoadedFile file in files)
            {
                file.fileActual = pActual;
            }
        }

        public void DelNonActual()
        {
            // Removal runs after the scan because a List cannot change while foreach walks it;
            // each disk file is deleted and the ScriptableObject destroyed.
            List<LoadedFile> removeableFiles = new List<LoadedFile>();
            foreach (LoadedFile file in files)
            {
                if (!file.fileActual)
                {
                    file.Clear();
                    removeableFiles.Add(file);
                }
            }
            foreach(LoadedFile file in removeableFiles)
            {
                files.Remove(file);
                UnityEngine.Object.Destroy(file);
            }
        }

        /// <summary>
        /// Rebuilds the cached string when getFile or addFile set changed since the last build, or
        /// when nothing is cached yet.
        /// </summary>
        public string Serialize()
        {
            if (changed || string.IsNullOrEmpty(serialized))
            {
                JSONObject _data = new JSONObject(JSONObject.Type.ARRAY);
                foreach (LoadedFile file in files)
                {
                    _data.Add(file.Serialize());
                }
                serialized = _data.print();
                changed = false;
            }
            return serialized;
        }

        /// <summary>
        /// Expects a JSON array of records as Serialize writes it; null elements are skipped.
        /// </summary>
        public void Deserialize(string _data)
        {
            if (!string.IsNullOrEmpty(_data))
            {
                JSONObject json = new JSONObject(_data);
                foreach (JSONObject data in json.list)
                {
                    if (data != null)
                    {
                        addFile(data);
                    }
                }
            }
        }

        private string serialized = string.Empty;
        private bool changed = true;

        private System.Action<bool> _isDone;
    }
}
