/*
 * Loads the translation table once at start by deserializing the "Languages" text resource as XML,
 * and answers lookups by keyword id and language; callers such as LangText depend on Start having
 * run first.
 */
using Calretro.Game.Languages.XML;
using Calretro.Game.Singleton;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

namespace Calretro.Game.Languages
{
    public class LanguageManager : SingleDontDestroy<LanguageManager>
    {
        private Calretro.Game.Languages.XML.Languages langs;

        public void Start()
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(Calretro.Game.Languages.XML.Languages));
            TextAsset textAsset = Resources.Load<TextAsset>("Languages");
            TextReader textReader = new StringReader(textAsset.text);
            this.langs = xmlSerializer.Deserialize(textReader) as Calretro.Game.Languages.XML.Languages;
        }

        /// <summary>
        /// Returns null when the id is absent or has no translation for the language; with
        /// duplicates, the first keyword and the first translation in file order win.
        /// </summary>
        public string FindText(string id, SystemLanguage lang)
        {
            string result = null;
            Keyword keyword = this.langs.keywords.Find(x => x.id == id);
            if (keyword != null)
            {
                Translation translation = keyword.translations.Find(y => y.lang == lang);
                result = translation != null ? translation.value : null;
            }
            return result;
        }
    }
}
