/*
 * Stores one binding: an action type plus either a Unity KeyCode or a joystick button name, stored
 * as XML attributes. The nullable backing fields use XmlSerializer's Specified pattern, so unset
 * values are left out of the output. ToXML builds the same element by hand for
 * PropertyControl.ToXML. IsKeyRight decides which keyboard keys may be bound.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

namespace Calretro.Game.Inputs {
public class PropertyKey {
  private KeyType?                _type;
  private KeyCode?                _keyValue;
  [XmlAttribute ("joyButton")] public string joyButton;

  #region SET / GET
  [XmlAttribute ("type")] public KeyType TypeXml { get { return Type.Value; } set { Type = value; } }
  public bool TypeXmlSpecified { get { return Type != null; } set { } }
  [XmlIgnore] public KeyType? Type {
    get { return _type; }
    set { _type = value; }
  }

  /// <summary>
  /// KeyValueXmlSpecified is false while KeyValue is null, so the attribute is skipped and the
  /// Value access is not reached.
  /// </summary>
  [XmlAttribute ("keyValue")] public KeyCode KeyValueXml { get { return KeyValue.Value; } set { KeyValue = value; } }
  public bool KeyValueXmlSpecified { get { return KeyValue != null; } set { } }
  [XmlIgnore] public KeyCode? KeyValue {
    get { return _keyValue; }
    set { _keyValue = value; }
  }
  #endregion

  #region PUBLIC FUNCTION'S
  public string ToXML(PropertyControl.ControlType controlType) {
    // gunThrow is written as "throw" to match its XmlEnum name; every other member name already
    // equals its XML name.
    string nameKey = (Type.Value== KeyType.gunThrow) ? "throw" : Type.Value.ToString();
    bool isJoy = controlType == PropertyControl.ControlType.joy;
    string keyItem = string.Empty;
    // Joy controls always write joyButton; a null name interpolates as an empty value. A keyboard
    // key with no KeyValue gets no value attribute at all.
    if (isJoy) {
      keyItem = $"joyButton=\"{joyButton}\""; 
    } else if (KeyValue != null) {
      keyItem = $"keyValue=\"{KeyValue.Value.ToString()}\"";
    }
    return $"      <key type=\"{nameKey}\" {keyItem} />\n";
  }

  /// <summary>
  /// Rejects null, Escape, F1 to F15, the lock, print and pause keys, Delete and End, and accepts
  /// every other key. Return depends on enter: IsKeyRight(KeyCode.Return) is false, while
  /// IsKeyRight(KeyCode.Return, true) is true.
  /// </summary>
  public static bool IsKeyRight(KeyCode? key, bool enter = false) {
    if (key == null) {
      return false;
    }

    switch (key.Value) {
    case KeyCode.Escape:
    case KeyCode.F1:
    case KeyCode.F2:
    case KeyCode.F3:
    case KeyCode.F4:
    case KeyCode.F5:
    case KeyCode.F6:
    case KeyCode.F7:
    case KeyCode.F8:
    case KeyCode.F9:
    case KeyCode.F10:
    case KeyCode.F11:
    case KeyCode.F12:
    case KeyCode.F13:
    case KeyCode.F14:
    case KeyCode.F15:
    case KeyCode.Numlock:
    case KeyCode.Print:
    case KeyCode.ScrollLock:
    case KeyCode.Pause:
    case KeyCode.CapsLock:
      return false;
    case KeyCode.Return:
      return enter;
    case KeyCode.Delete:
    case KeyCode.End:
      return false;
    }

    return true;
  }

  public static implicit operator bool (PropertyKey key) {
    return !ReferenceEquals (key, null);
  }
  #endregion

  /// <summary>
  /// The XML names are used both when deserializing and, through ToString, in ToXML, apart from
  /// gunThrow.
  /// </summary>
  public enum KeyType {
    [XmlEnum ("fire")]    fire,
    [XmlEnum ("jump")]    jump,
    [XmlEnum ("throw")]   gunThrow,
    [XmlEnum ("up")]      up,
    [XmlEnum ("down")]    down,
    [XmlEnum ("left")]    left,
    [XmlEnum ("right")]   right,
    [XmlEnum ("back")]    back
  }
}
} // NAMESPACE
