/*
 * Forms the root of the controls XML as a list of PropertyControl entries. Initialize hands the
 * InputControl to each entry. It then records the joypad entry, keeping the last one if several
 * exist, plus the first keyboard entry and the number of keyboard entries. keyboardAll and
 * GetKeyboard give indexed access to keyboard entries only.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;


namespace Calretro.Game.Inputs {
[XmlRoot ("controls")]
public class PropertyControls {
  [XmlElement ("control")] public List<PropertyControl> controls;

  [XmlIgnore] public PropertyControl joypad        { get; private set; }
  [XmlIgnore] public PropertyControl keyboardFirst { get; private set; }
  [XmlIgnore] public int             keyboardsCount { get; private set; }

  [XmlIgnore]
  private List<PropertyControl> _keyboardAll;

  [XmlIgnore]
  public List<PropertyControl> keyboardAll {
    get {
      // Built from controls on first access and then reused, so entries added to controls later do
      // not appear.
      if (_keyboardAll == null || _keyboardAll.Count < 0) {
        _keyboardAll = new List<PropertyControl>();
        foreach(PropertyControl pc in controls) {
          if (pc.Type == PropertyControl.ControlType.key) {
            _keyboardAll.Add(pc);
          }
        }
      }
      return _keyboardAll;
    }
  }

  public void Initialize(InputControl ic) {
    // Only the count is reset; joypad and keyboardFirst keep values from an earlier call, so a
    // second call does not replace keyboardFirst.
    keyboardsCount = 0;
    foreach (PropertyControl pc in controls) {
      pc.Initialize(ic);
      if (pc.Type == PropertyControl.ControlType.joy) {
        joypad = pc;
      } else {
        if (keyboardFirst == null) {
          keyboardFirst = pc;
        }
        keyboardsCount++;
      }
    }
  }

  public PropertyControl GetKeyboard(int i) {
    // An index at or past the number of keyboard entries gives null; keyboards are numbered in
    // their XML order.
    if (i >= keyboardAll.Count) {
      return null;
    }
    return keyboardAll[i];
  }

  /// <summary>
  /// Writes the declaration and a root element with the standard xsi and xsd namespace
  /// declarations, then each control's fragment.
  /// </summary>
  public string ToXML() {
    string str = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n" +
                 "<controls xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">\n";
    foreach (PropertyControl pc in controls) {
      str += pc.ToXML();
    }
    return str+"</controls>";
  }

} // CLASS
} // NAMESPACE
