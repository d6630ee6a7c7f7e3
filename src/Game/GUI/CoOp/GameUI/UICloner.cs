/*
 * Wraps a child object found under a given root and switches its "img" sub-object on or off
 * through a write-only visibility property.
 */
using UnityEngine;

namespace Calretro.Game.GUI.CoOp.GameUI
{
    public class UICloner
    {
        private const string UI_CLONER_NAME = "UICO_GotCloner";

        GameObject unit;
        GameObject img;

        public bool isVisible
        {
            set
            {
                img.SetActive(value);
            }
        }

        public static UICloner Build(Transform root)
        {
            UICloner result = null;
            var child = root.Find(UI_CLONER_NAME);

            if (child != null)
            {
                result = new UICloner();

                result.unit = child.gameObject;
                result.img = result.unit.transform.Find("img").gameObject;
            }

            // Stays null when the root has no child with the cloner name, so callers must
            // null-check before setting visibility.
            return result;
        }
    }
}
