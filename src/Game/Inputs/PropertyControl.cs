/*
 * Holds the configuration of one input device, keyboard or joypad, deserialized from XML as a list
 * of PropertyKey entries. Initialize must run before the input properties are read. It stores the
 * InputControl whose controlHandling supplies joystick state, and copies bindings from keys into
 * either the Joy button names or the nullable Key codes, depending on Type. The input properties
 * then branch on Type: joy reads the shared handler, anything else polls Unity Input with the
 * cached codes. A missing binding gives false or zero. ToXML writes the configuration back as
 * hand-built text.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Calretro.Game.Singleton;
using UnityEngine;

namespace Calretro.Game.Inputs {
public class PropertyControl {
  [XmlElement ("key")] public List<PropertyKey>     keys;
  /// <summary>
  /// Set only by Initialize; every joy branch below dereferences it.
  /// </summary>
  [XmlIgnore]          private InputControl inputControl;

  #region SET \ GET
  public KeyCode? KeyLeft  { get; set; }
  public KeyCode? KeyRight { get; set; }
  public KeyCode? KeyUp    { get; set; }
  public KeyCode? KeyDown  { get; set; }
  public KeyCode? KeyFire  { get; set; }
  public KeyCode? KeyJump  { get; set; }
  public KeyCode? KeyThrow { get; set; }

  public string JoyFire  { get; set; }
  public string JoyJump  { get; set; }
  public string JoyThrow { get; set; }
  public string JoyBack  { get; set; }

  private ControlType? _type;

  /// <summary>
  /// XmlSerializer checks TypeXmlSpecified and omits the attribute when Type is null, so TypeXml's
  /// Value access is not reached for an unset type while serializing.
  /// </summary>
  [XmlAttribute ("type")] public ControlType TypeXml { get { return Type.Value; } set { Type = value; } }
  public bool TypeXmlSpecified { get { return Type != null; } set { } }
  [XmlIgnore] public ControlType? Type {
    get { return _type; }
    set { _type = value; }
  }

  public virtual Vector3 HorizontalDirection {
    get {
      if (Type == ControlType.joy) {
        return Vector3.right * inputControl.controlHandling.JoyHorizontal;
      }

      if (KeyLeft != null && KeyRight != null) {
        // Left is tested first, so holding both keys gives -1, holding only right gives 1, and
        // holding neither gives 0.
        return Vector3.right * (Input.GetKey (KeyLeft.Value) ? -1 : Input.GetKey (KeyRight.Value) ? 1 : 0);
      }

      return Vector3.zero;
    }
  }

  public virtual bool IsMove {
    get {
      if (Type == ControlType.joy) {
        // The joypad dead zone is 0.01; keyboard movement needs a bound left and a bound right
        // key.
        return Mathf.Abs (inputControl.controlHandling.JoyHorizontal) > 0.01f;
      }

      if (KeyLeft != null && KeyRight != null) {
        return Input.GetKey (KeyLeft.Value) || Input.GetKey (KeyRight.Value);
      }

      return false;
    }
  }

  public virtual bool IsDown {
    get {
      if (Type == ControlType.joy) {
        return inputControl.controlHandling.JoyDown;
      }

      if (KeyDown != null) {
        return Input.GetKey (KeyDown.Value);
      }

      return false;
    }
  }

  public virtual bool IsUp {
    get {
      if (Type == ControlType.joy) {
        return inputControl.controlHandling.JoyUp;
      }

      if (KeyUp != null) {
        return Input.GetKey (KeyUp.Value);
      }

      return false;
    }
  }

  public virtual bool IsJump {
    get {
      if (Type == ControlType.joy) {
        return inputControl.controlHandling.IsButton (JoyJump);
      }

      if (KeyJump != null) {
        return Input.GetKey (KeyJump.Value);
      }

      return false;
    }
  }

  public virtual bool IsThrow {
    get {
      if (Type == ControlType.joy) {
        return inputControl.controlHandling.IsButton (JoyThrow);
      }

      if (KeyThrow != null) {
        return Input.GetKey (KeyThrow.Value);
      }

      return false;
    }
  }

  public virtual bool IsShoot {
    get {
      if (Type == ControlType.joy) {
        return inputControl.controlHandling.IsButton (JoyFire);
      }

      if (KeyFire != null) {
        return Input.GetKey (KeyFire.Value);
      }

      return false;
    }
  }

  public virtual bool IsBack {
    get {
      if (Type == ControlType.joy) {
        return inputControl.controlHandling.IsButton (JoyBack);
      }

      // Keyboard Back is always Escape and does not use the key list.
      return Input.GetKey (KeyCode.Escape);
    }
  }

  public virtual bool IsJumpPressDown {
    get {
      if (Type == ControlType.joy) {
        return inputControl.controlHandling.IsButtonPress (JoyJump);
      }

      if (KeyJump != null) {
        // GetKeyDown is true only in the frame the key went down, unlike IsJump, which stays true
        // while the key is held.
        return Input.GetKeyDown (KeyJump.Value);
      }

      return false;
    }
  }

  public virtual bool IsThrowPressDown {
    get {
      if (Type == ControlType.joy) {
        return inputControl.controlHandling.IsButtonPress (JoyThrow);
      }

      if (KeyThrow != null) {
        return Input.GetKeyDown (KeyThrow.Value);
      }

      return false;
    }
  }

  public virtual bool IsShootPressDown {
    get {
      if (Type == ControlType.joy) {
        return inputControl.controlHandling.IsButtonPress (JoyFire);
      }

      if (KeyFire != null) {
        return Input.GetKeyDown (KeyFire.Value);
      }

      return false;
    }
  }

  public virtual bool IsBackPressDown {
    get {
      if (Type == ControlType.joy) {
        return inputControl.controlHandling.IsButtonPress (JoyBack);
      }

      return Input.GetKeyDown (KeyCode.Escape);
    }
  }
  #endregion

  #region PUBLIC FUNCTION's
  /// <summary>
  /// Lets code write if (pc) as a null test; any non-null instance is true.
  /// </summary>
  public static implicit operator bool (PropertyControl pc) {
    return !ReferenceEquals (pc, null);
  }

  /// <summary>
  /// Only one group is filled: keyboard configs keep null Joy names and joy configs keep null Key
  /// codes. A key type absent from keys leaves its binding null.
  /// </summary>
  public void Initialize (InputControl ic) {
    inputControl = ic;
    if (Type == ControlType.joy) {
      JoyFire  = GetKeyJoy(PropertyKey.KeyType.fire);
      JoyJump  = GetKeyJoy(PropertyKey.KeyType.jump);
      JoyThrow = GetKeyJoy(PropertyKey.KeyType.gunThrow);
      JoyBack  = GetKeyJoy(PropertyKey.KeyType.back);
    } else {
      KeyLeft  = GetKeyKeyboard(PropertyKey.KeyType.left);
      KeyRight = GetKeyKeyboard(PropertyKey.KeyType.right);
      KeyUp    = GetKeyKeyboard(PropertyKey.KeyType.up);
      KeyDown  = GetKeyKeyboard(PropertyKey.KeyType.down);
      KeyJump  = GetKeyKeyboard(PropertyKey.KeyType.jump);
      KeyFire  = GetKeyKeyboard(PropertyKey.KeyType.fire);
      KeyThrow = GetKeyKeyboard(PropertyKey.KeyType.gunThrow);
    }
  }

  public KeyCode? GetKeyKeyboard(PropertyKey.KeyType type) {
    // keys must be set; Find returns the first entry of that type, or null when none exists.
    PropertyKey key = keys.Find (x => (x.Type == type));
    if (key != null) {
      return key.KeyValue;
    }

    return null;
  }

  public string GetKeyJoy(PropertyKey.KeyType type) {
    PropertyKey key = keys.Find (x => (x.Type == type));
    if (key != null) {
      return key.joyButton;
    }

    return null;
  }

  /// <summary>
  /// Only updates an existing entry of that type and ignores absent types. The cached Key and Joy
  /// properties keep their old values until Initialize runs again.
  /// </summary>
  public void SetKeyKeyboard(PropertyKey.KeyType type, KeyCode? value) {
    PropertyKey key = keys.Find (x => (x.Type == type));
    if (key != null) {
      key.KeyValue = value;
    }
  }

  public void SetKeyJoy(PropertyKey.KeyType type, string value) {
    PropertyKey key = keys.Find (x => (x.Type == type));
    if (key != null) {
      key.joyButton = value;
    }
  }
  #endregion

  public string ToXML () {
    // Type must be set, because Value is read here and again for each key, where it decides
    // between writing joyButton or keyValue.
    string str = $"   <control type=\"{Type.Value.ToString()}\">\n";
    foreach (PropertyKey pk in keys) {
      str += pk.ToXML(Type.Value);
    }
    str += "   </control>\n";
    return str;
  }

  /// <summary>
  /// The XML names match the member names, so type="joy" or type="key".
  /// </summary>
  public enum ControlType {
    [XmlEnum ("joy")] joy,
    [XmlEnum ("key")] key
  } ;
}
}
