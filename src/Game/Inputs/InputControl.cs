/*
 * Singleton that keeps the control profiles and pad access alive across scenes. Awake deserializes
 * the profile document from the streaming assets folder into PropertyControls, SaveProperty writes
 * it back to the same file, and Update re-attaches ControllerHandling each frame so a new pad
 * manager is picked up. actionPressed finds which device pressed jump in this frame, checking
 * keyboard profiles before pads, and the static helpers test held keys over a list of profiles.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Calretro.Game.ControlPad.Pads;
using Calretro.Game.Singleton;
using UnityEngine;

namespace Calretro.Game.Inputs {
/// <summary>
/// The controls: the keyboard and pad profiles of the controls document (streaming assets + DATA_MAP) and the pads.
/// </summary>
public class InputControl : SingleDontDestroy<InputControl> {
  public static string DATA_MAP = "/Data/controls.xml";

  private PropertyControls property;

  public ControllerHandling    controlHandling { get; private set; }
  public PropertyControl       joypad          { get { return property.joypad; } }
  public PropertyControl       keyboardFirst   { get { return property.keyboardFirst; } }
  public List<PropertyControl> keyboardAll     { get { return property.keyboardAll; } }

  /// <summary>The device (keyboard profile or pad) whose action (jump) was pressed in this frame, else null.</summary>
  public MultiPlayerControl actionPressed {
    // Keyboard profiles are checked in list order and the first one pressing jump wins, with its
    // list index as id. Pads are checked only when the pad profile tests true, and each reports
    // its own pad id. With keyboard profile 1 and pad 0 both pressing, profile 1 is returned.
    get {
      List<PropertyControl> keys = keyboardAll;
      for (int i = 0; i < keys.Count; i++) {
        if (keys[i].IsJumpPressDown) {
          return new MultiPlayerControl (keys[i], null, i, controlHandling);
        }
      }
      if (joypad) {
        foreach (ControlBase cb in controlHandling.pads) {
          ControllerHandlingMulti chm = new ControllerHandlingMulti { control = cb };
          if (chm.IsButtonPress (joypad.JoyJump)) {
            return new MultiPlayerControl (joypad, chm, cb.id, controlHandling);
          }
        }
      }
      return null;
    }
  }

  public override void Awake () {
    base.Awake ();
    // A second copy returns here after base.Awake, so only the kept instance reads the file.
    if (instance != this) {
      return;
    }
    controlHandling = new ControllerHandling ();
    using (TextReader reader = new StreamReader (Utils.streamAssets + DATA_MAP)) {
      property = new XmlSerializer (typeof (PropertyControls)).Deserialize (reader) as PropertyControls;
    }
    // Deserialization must finish before Initialize, which receives this instance.
    property.Initialize (this);
  }

  public void Update () {
    if (controlHandling != null) {
      controlHandling.Attach ();
    }
  }

  public void SaveProperty () {
    File.WriteAllText (Utils.streamAssets + DATA_MAP, property.ToXML ());
  }

  #region KEYBOARD PROFILES (held keys)
  public static bool IsKeyLeft  (List<PropertyControl> keys) { return IsKey (keys, pc => pc.KeyLeft); }
  public static bool IsKeyRight (List<PropertyControl> keys) { return IsKey (keys, pc => pc.KeyRight); }
  public static bool IsKeyUp    (List<PropertyControl> keys) { return IsKey (keys, pc => pc.KeyUp); }
  public static bool IsKeyDown  (List<PropertyControl> keys) { return IsKey (keys, pc => pc.KeyDown); }
  public static bool IsKeyJump  (List<PropertyControl> keys) { return IsKey (keys, pc => pc.KeyJump); }
  public static bool isKeyBack  (List<PropertyControl> keys) { return keys != null && keys.Exists (pc => pc.IsBack); }

  /// <summary>
  /// A profile with no key bound (null) never counts as held; the result is true when any profile's
  /// key is held.
  /// </summary>
  private static bool IsKey (List<PropertyControl> keys, Func<PropertyControl, KeyCode?> key) {
    return keys != null && keys.Exists (pc => key (pc) != null && Input.GetKey (key (pc).Value));
  }
  #endregion
}
}
