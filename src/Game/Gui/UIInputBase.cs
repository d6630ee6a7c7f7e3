using Calretro.Game.Inputs;
using Calretro.Game.Singleton;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Calretro.Game.Gui
{
    /// <summary>
    /// A field of the key remap screen: shows a key (Txt) or a pad button (StringTxt) of its InputCanvas in its Text.
    /// Submitting it checks it (isKeyActive) until the subclass has read the new key and unchecks it.
    /// </summary>
    public abstract class UIInputBase : MonoBehaviour, ISubmitHandler
    {
        KeyCode? txt;
        string stringTxt;

        public InputCanvas Canvas { get; set; }

        public bool isKeyActive { get; private set; }

        public KeyCode? Txt
        {
            get { return txt; }
            // A null key is shown as an empty label.
            set { txt = value; Show(value.HasValue ? value.Value.ToString() : string.Empty); }
        }

        public string StringTxt
        {
            get { return stringTxt; }
            set { stringTxt = value; Show(value); }
        }

        /// <summary>
        /// A pad button (A, B, X, Y) is held.
        /// </summary>
        public bool IsSomeButtonPressed
        {
            get
            {
                // Without an InputControl instance, no button counts as pressed.
                InputControl ic = SingleDontDestroy<InputControl>.instance;
                if (ic == null) return false;
                ControllerHandling ch = ic.controlHandling;
                return ch.IsButton("A") || ch.IsButton("B") || ch.IsButton("X") || ch.IsButton("Y");
            }
        }

        public void OnSubmit(BaseEventData eventData)
        {
            // Only sets the flag. The subclass state machine reacts to it and clears it through
            // UnCheck or OnlyUnCheck.
            isKeyActive = true;
        }

        /// <summary>
        /// Unchecks and writes the canvas' fields into its profile.
        /// </summary>
        public void UnCheck()
        {
            // Without a Canvas nothing is written, but the flag is cleared either way.
            if (Canvas != null) Canvas.RewriteValues();
            OnlyUnCheck();
        }

        /// <summary>
        /// Clears the flag without writing to the profile; the subclasses use it when a remap is
        /// cancelled.
        /// </summary>
        public void OnlyUnCheck()
        {
            isKeyActive = false;
        }

        /// <summary>
        /// If this field holds newKey, it takes the caller's old key and newKey is returned; otherwise null.
        /// </summary>
        public KeyCode? SwapKey(KeyCode? newKey, KeyCode? callerOld)
        {
            // A null newKey never swaps, even into an empty field. Keys are compared by value.
            if (newKey == null || Txt != newKey) return null;
            Txt = callerOld;
            return newKey;
        }

        /// <summary>
        /// If this field holds newButton, it takes the caller's old button and newButton is returned; otherwise null.
        /// </summary>
        public string SwapJoy(string newButton, string callerOld)
        {
            // A null newButton never swaps. Buttons are compared as strings.
            if (newButton == null || StringTxt != newButton) return null;
            StringTxt = callerOld;
            return newButton;
        }

        void Show(string text)
        {
            // The label is looked up on every change, on this object or its children. If there is
            // none, only the stored value changes.
            Text label = GetComponentInChildren<Text>();
            if (label != null) label.text = text;
        }
    }
}
