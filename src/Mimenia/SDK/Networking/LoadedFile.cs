/*
 * Describes one cached file: metadata lives as strings in a dictionary keyed by FileParam, and
 * typed properties read and write those entries. Content is held in memory as a string or texture
 * and mirrored to a disk file named after the checksum, with .png for pictures and .txt for other
 * types. Serialize stores the name and every parameter under keys p plus the parameter's byte
 * value, and Deserialize reads those keys after single-letter ones. Instances are
 * ScriptableObjects made through Create.
 */
namespace Mimenia.SDK.Networking
{
	using UnityEngine;
	using System.Collections.Generic;
	using System;
    using System.IO;

    [Serializable]
    public class LoadedFile : ScriptableObject, ISerializable<JSONObject>
    {
        /// <summary>
        /// Used by FileLoader.getFile lookups and by fileName; BannerRouter sets it to the
        /// checksum.
        /// </summary>
        public string name;

        /// <summary>
        /// Set false by FileLoader.Actualize and back to true by a valid listing row; false records
        /// are removed by DelNonActual.
        /// </summary>
        public bool fileActual = true;

        private string _string;
        private Texture2D _texture;

        /// <summary>
        /// Folder for the disk copy, set only in Create.
        /// </summary>
        private string basePath;
        private string _fname;

        public LoadedFile()
        {
        }

        /// <summary>
        /// All metadata including type; only this dictionary and name are serialized.
        /// </summary>
        private Dictionary<FileParam, string> _params = new Dictionary<FileParam, string>();

        /// <summary>
        /// Missing keys read as an empty string.
        /// </summary>
        public string GetValue(FileParam pParamType)
        {
            if (_params.ContainsKey(pParamType))
            {
                return _params[pParamType];
            }
            return string.Empty;
        }

        /// <summary>
        /// Missing or non-numeric values read as 0; "12" gives 12 and "abc" gives 0.
        /// </summary>
        public int GetIntValue(FileParam pParamType)
        {
            if (_params.ContainsKey(pParamType))
            {
                int value = 0;
                int.TryParse(_params[pParamType], out value);
                return value;
            }
            return 0;
        }

        /// <summary>
        /// An empty or null value removes an existing key; when the key is absent it is stored as
        /// given.
        /// </summary>
        public void SetValue(FileParam pParamType, string pValue)
        {
            if (string.IsNullOrEmpty(pValue) && _params.ContainsKey(pParamType))
            {
                _params.Remove(pParamType);
            }
            else
            {
                _params[pParamType] = pValue;
            }
        }

        public void SetValue(FileParam pParamType, int pValue)
        {
            SetValue(pParamType, pValue.ToString());
        }

        /// <summary>
        /// Held as the enum's number in the FILETYPE entry, so a record without it reads as the
        /// enum value 0.
        /// </summary>
        public FileType type { 
            get
            {
                return (FileType)GetIntValue(FileParam.FILETYPE);
            }
            set
            {
                SetValue(FileParam.FILETYPE, (byte)value);
            }
        }
        public string check
        {
            get
            {
                return GetValue(FileParam.CHECK);
            }
            set
            {
                SetValue(FileParam.CHECK, value);
            }
        }
        public string link
        {
            get
            {
                return GetValue(FileParam.LINK);
            }
            set
            {
                SetValue(FileParam.LINK, value);
            }
        }
        public string url
        {
            get
            {
                return GetValue(FileParam.URL);
            }
            set
            {
                SetValue(FileParam.URL, value);
            }
        }
        public int width
        {
            get
            {
                return GetIntValue(FileParam.WIDTH);
            }
            set
            {
                SetValue(FileParam.WIDTH, value);
            }
        }
        public int height
        {
            get
            {
                return GetIntValue(FileParam.HEIGHT);
            }
            set
            {
                SetValue(FileParam.HEIGHT, value);
            }
        }
        /// <summary>
        /// Disk files are keyed by check rather than name, so records with the same checksum share
        /// one file.
        /// </summary>
        public string resourcePath
        {
            get
            {
                return basePath + "/" + check;
            }
        }
        public string fullPath
        {
            get
            {
                return resourcePath + (type != FileType.PICTURE ? ".txt" : ".png");
            }
        }
        /// <summary>
        /// FileLoader builds the download URL from this when url is empty; without an override it
        /// is name plus .png for pictures or .txt otherwise.
        /// </summary>
        public string fileName
        {
            get
            {
                return (string.IsNullOrEmpty(_fname) ? name + (type != FileType.PICTURE ? ".txt" : ".png") : _fname);
            }
            set
            {
                _fname = value;
            }
        }

        /// <summary>
        /// ScriptableObjects are made through CreateInstance rather than new; this also sets
        /// basePath, which Deserialize does not restore.
        /// </summary>
        public static LoadedFile Create(string pName, string pFolder, FileType pType)
        {
            LoadedFile file = LoadedFile.CreateInstance<LoadedFile>();
            file.name = pName;
            file.basePath = pFolder;
            file.type = pType;
            return file;
        }

        /// <summary>
        /// Single-letter keys n, t, w, h, l, u and c are read first, then every p-prefixed key
        /// overrides them; a missing w or h stores 0.
        /// </summary>
        public void Deserialize(JSONObject _data)
        {
            if (_data.HasField("n"))
            {
                name = _data["n"].str;
            }
            int value = 0;
            if (_data.HasField("t"))
            {
                int.TryParse(_data["t"].str, out value);
                type = (FileType)value;
            }
            if (_data.HasField("w"))
            {
                SetValue(FileParam.WIDTH, _data["w"].str);
            }
            else
            {
                width = 0;
            }
            if (_data.HasField("h"))
            {
                SetValue(FileParam.HEIGHT, _data["h"].str);
            }
            else
            {
                height = 0;
            }
            if (_data.HasField("l"))
            {
                link = _data["l"].str;
            }
            if (_data.HasField("u"))
            {
                url = _data["u"].str;
            }
            if (_data.HasField("c"))
            {
                check = _data["c"].str;
            }

            // Each FileParam value maps to key p plus its number, the layout Serialize writes.
            FileParam[] _names = (FileParam[])Enum.GetValues(typeof(FileParam));
            foreach(FileParam _name in _names)
            {
                string _jsonname = "p" + ((byte)_name).ToString();
                if(_data.HasField(_jsonname))
                {
                    SetValue(_name, _data[_jsonname].str);
                }
            }
        }
        /// <summary>
        /// Content, basePath and fileActual are left out, so content is read back from disk through
        /// fullPath.
        /// </summary>
        public JSONObject Serialize()
        {
            JSONObject _data = new JSONObject();
            if (!string.IsNullOrEmpty(name))
            {
                _data.AddField("n", name);
            }
            foreach (KeyValuePair<FileParam, string> _pair in _params)
            {
                string _jsonname = "p" + ((byte)_pair.Key).ToString();
                _data.AddField(_jsonname, _pair.Value);
            }
            return _data;
        }

        public Texture2D asTexture
        {
            get
            {
                // Loads the PNG from disk only while nothing is cached; LoadImage resizes the 2 by
                // 2 placeholder to the image size.
                if (_texture == null)
                {
                    if(File.Exists(fullPath))
                    {
                        _texture = new Texture2D(2, 2, TextureFormat.ARGB32, false);
                        _texture.LoadImage(File.ReadAllBytes(fullPath));
                    }
                }
                return _texture;
            }
            // Records the texture's size, or 0 for null, then writes it as PNG; null writes
            // nothing and leaves any existing file. Disk errors are logged, not thrown.
            set
            {
                _texture = value;
                if (_texture != null)
                {
                    width = _texture.width;
                    height = _texture.height;
                }
                else
                {
                    width = 0;
                    height = 0;
                }
                try
                {
                    if (!Directory.Exists(basePath))
                    {
                        Directory.CreateDirectory(basePath);
                    }
                    if (_texture != null)
                    {
                        _texture.Apply();
                        File.WriteAllBytes(fullPath, _texture.EncodeToPNG());
                    }
                }
                catch (System.IO.IOException e)
                {
                    Debug.LogError("Error writing data! " + e);
                }
                catch (System.Exception ex)
                {
                    Debug.LogError("Error: " + ex);
                }
            }
        }
        public string asString
        {
            get
            {
                // The disk copy is read only while nothing is cached in memory.
                if(string.IsNullOrEmpty(_string) && File.Exists (fullPath))
                {
                    if (!Directory.Exists(basePath))
                    {
                        Directory.CreateDirectory(basePath);
                    }
                    _string = File.ReadAllText(fullPath);
                }
                return _string;
            }
            set
            {
                _string = value;

                if (!Directory.Exists(basePath))
                {
                    Directory.CreateDirectory(basePath);
                }
                // Empty text is kept in memory but not written, so it never replaces an existing
                // disk file.
                if (!string.IsNullOrEmpty(_string))
                {
                    File.WriteAllText(fullPath, _string);
                }
            }
        }

        public bool loaded
        {
            get
            {
                // A file at fullPath counts, so cached content is loaded after a restart without a
                // download.
                return (!string.IsNullOrEmpty(_string) || _texture != null || File.Exists(fullPath));
            }
        }

        public void Clear()
        {
            // The disk copy is deleted first because the setters below do not write empty content;
            // they only reset memory and set width and height to 0.
            if (File.Exists (fullPath))
            {
				File.Delete (fullPath);
			}
			asString = string.Empty;
			asTexture = null;
		}
    }
}
