/*
 * Swaps the sprite of an attached Image for the one listed under the device's system language.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Calretro.Game.Languages
{
    public class LanguageImgUI : MonoBehaviour
    {
        [Serializable]
        public class LangImg
        {
            public SystemLanguage lang;
            public Sprite img;
        }

        public LanguageImgUI.LangImg[] units;

        public void Start()
        {
            Image image = GetComponent<Image>();
            if (image != null)
            {
                // The first entry whose language matches wins; with no match, or no Image
                // component, the sprite set in the scene stays.
                for (int i = 0; i < this.units.Length; i++)
                {
                    if (this.units[i].lang == Application.systemLanguage)
                    {
                        image.sprite = this.units[i].img;
                        break;
                    }
                }
            }
        }
    }
}
