/*
 * Opening and closing the screen are detected as edges. Update compares the Menu's IsOpen with the
 * value from the last frame. On opening it calls Read; on closing it calls SaveToProperty.
 * OnDisable also saves if the screen was open. A missing Menu counts as always open, so the
 * profiles are read on the first Update and saved only on disable.
 */
using Calretro.Game.Inputs;
using Calretro.Game.Singleton;
using System.Collections.Generic;
using UnityEngine;

namespace Calretro.Game.Gui
{
    /// <summary>
    /// The key remap screen: an InputCanvas for each child "Key1".."Key4" (the keyboard profiles in document order)
    /// and "Joy" (the pad profile). Reads the profiles into them when its Menu opens, saves them when it closes.
    /// </summary>
    public class UIManagerInput : SingleTemp<UIManagerInput>
    {
        /// <summary>
        /// Each field is null when its child is missing, and every use checks for that.
        /// </summary>
        public InputCanvas key1, key2, key3, key4, joy;

        Menu menu;
        bool isOpen;

        public override void Awake()
        {
            base.Awake();
            menu = GetComponent<Menu>();
            key1 = Make("Key1");
            key2 = Make("Key2");
            key3 = Make("Key3");
            key4 = Make("Key4");
            joy = Make("Joy");
        }

        public void Update()
        {
            bool open = menu == null || menu.IsOpen;
            if (open && !isOpen) Read();
            else if (!open && isOpen) SaveToProperty();
            isOpen = open;
        }

        public void OnDisable()
        {
            // Disabling while open still saves the edits, and resetting isOpen makes the next
            // enable read again.
            if (isOpen) SaveToProperty();
            isOpen = false;
        }

        public void Read()
        {
            InputControl ic = SingleDontDestroy<InputControl>.instance;
            if (ic == null) return;
            InputCanvas[] keys = { key1, key2, key3, key4 };
            List<PropertyControl> profiles = ic.keyboardAll;
            // Canvases and profiles pair by index and stop at the shorter list. With three
            // profiles, key4 is left unfilled.
            for (int i = 0; i < keys.Length && i < profiles.Count; i++)
                if (keys[i] != null) keys[i].Read(profiles[i]);
            if (joy != null) joy.Read(ic.joypad);
        }

        public void SaveToProperty()
        {
            // Without an InputControl nothing is saved.
            if (SingleDontDestroy<InputControl>.instance == null) return;
            foreach (InputCanvas c in new[] { key1, key2, key3, key4, joy })
                if (c != null) c.SaveToProperty();
        }

        InputCanvas Make(string name)
        {
            // Found by name among this object's children.
            Transform t = transform.Find(name);
            return t != null ? new InputCanvas(t) : null;
        }
    }
}
