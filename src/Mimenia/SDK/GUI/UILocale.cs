/*
 * Keeps a label's text in step with a translation key: OnEnable, ChangedLanguage, Localize and
 * UpdateData all end in reWrite, which finds and caches the label, then writes the looked-up text,
 * formatted with the stored values when there are any.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Mimenia.SDK.GUI
{
    public class UILocale : MonoBehaviour
    {
        [SerializeField]
        private string _tag;
        [SerializeField]
        private object[] data;

        private Text _text;

        public string LocaleTag
        {
            get
            {
                return _tag;
            }
        }

        public void ChangedLanguage(LanguageCode language)
        {
            reWrite();
        }

        private void reWrite()
        {
            // With no key the label keeps whatever text it had.
            if (string.IsNullOrEmpty(_tag))
            {
                return;
            }

            if (_text == null)
            {
                _text = GetComponent<Text>();
            }

            // The first Text among children is used when this object has none, and stays cached
            // for later calls.
            if (_text == null)
            {
                var texts = GetComponentsInChildren<Text>();
                if (texts != null && texts.Length > 0)
                {
                    _text = texts[0];
                }
            }

            if (_text != null)
            {
                // Calling Localize or UpdateData with no values passes an empty array, not null,
                // so this Format branch still runs.
                if (data != null)
                {
                    _text.text = string.Format(Language.Get(_tag, new string[0]), data);
                }
                else
                {
                    _text.text = Language.Get(_tag, new string[0]);
                }
            }
        }

        public void Localize(string pTag, params object[] data)
        {
            _tag = pTag;
            this.data = data;
            reWrite();
        }

        /// <summary>
        /// Keeps the current key and replaces only the values.
        /// </summary>
        public void UpdateData(params object[] data)
        {
            this.data = data;
            reWrite();
        }

        private void OnEnable()
        {
            reWrite();
        }
    }
}
