/*
 * Gives one player slot its own copy of a PropertyControl, so that joypad input comes from a
 * per-player ControllerHandlingMulti instead of the shared handler the base class reads. The
 * constructor copies the bindings and subscribes to a ControllerHandling's add and remove events.
 * Those events bind the multi handler to the device whose id equals controlIndex, and unbind it
 * when that device goes away. Every overridden input property first checks the static isLock,
 * which blocks all instances at once. It then sends joy types to multiHandl and every other type
 * to the base keyboard logic. The finalizer unsubscribes the two events.
 */
using System;
using System.Xml.Serialization;
using Calretro.Game.ControlPad.Pads;
using UnityEngine;

namespace Calretro.Game.Inputs {
public class MultiPlayerControl : PropertyControl {
  /// <summary>
  /// Per-player source of joystick axis and buttons; while it is null every joy query returns zero
  /// or false.
  /// </summary>
  [XmlIgnore] protected ControllerHandlingMulti multiHandl;
  /// <summary>
  /// Only used for its device add and remove events; both handlers do nothing unless this field and
  /// multiHandl are set.
  /// </summary>
  [XmlIgnore] protected ControllerHandling       controlHandling;

  /// <summary>
  /// controlIndex is assigned before the events are subscribed, so the first EventAddControl
  /// already compares device ids against the right slot.
  /// </summary>
  public MultiPlayerControl (PropertyControl pc, ControllerHandlingMulti chm, int index, ControllerHandling ch) {
    controlIndex = index;
    // isLock is static, so creating any instance unlocks input for every existing instance too.
    isLock       = false;
    multiHandl   = chm;
    controlHandling        = ch;
    Copy (pc);
    if (controlHandling != null) {
      controlHandling.evtAddControl    += EventAddControl;
      controlHandling.evtRemoveControl += EventRemoveControl;
    }
  }

  public int controlIndex { get; private set; }
  public static bool isLock { get; set; }

  #region SET & GET
  public override Vector3 HorizontalDirection {
    get {
      if (isLock) {
        return Vector3.zero;
      }

      if (Type == ControlType.joy) {
        if (multiHandl != null) {
          // The axis value is applied along x, so a negative JoyHorizontal points left.
          return Vector3.right * multiHandl.JoyHorizontal;
        } else {
          return Vector3.zero;
        }
      } else {
        return base.HorizontalDirection;
      }
    }
  }

  public override bool IsMove {
    get {
      if (isLock) {
        return false;
      }

      if (Type == ControlType.joy) {
        if (multiHandl != null) {
          // This dead zone is wider than the base class's 0.01: an axis value of 0.02 counts as
          // moving there but not here.
          return Mathf.Abs (multiHandl.JoyHorizontal) > 0.025f;
        } else {
          return false;
        }
      } else {
        return base.IsMove;
      }
    }
  }

  public override bool IsDown {
    get {
      if (isLock) {
        return false;
      }

      if (Type == ControlType.joy) {
        if (multiHandl != null) {
          return multiHandl.JoyDown;
        } else {
          return false;
        }
      } else {
        return base.IsDown;
      }
    }
  }

  public override bool IsUp {
    get {
      if (isLock) {
        return false;
      }

      if (Type == ControlType.joy) {
        if (multiHandl != null) {
          return multiHandl.JoyUp;
        } else {
          return false;
        }
      } else {
        return base.IsUp;
      }
    }
  }

  public override bool IsJump {
    get {
      if (isLock) {
        return false;
      }

      if (Type == ControlType.joy) {
        if (multiHandl != null) {
          return multiHandl.IsButton (JoyJump);
        } else {
          return false;
        }
      } else {
        return base.IsJump;
      }
    }
  }

  public override bool IsThrow {
    get {
      if (isLock) {
        return false;
      }

      if (Type == ControlType.joy) {
        if (multiHandl != null)
          return multiHandl.IsButton (JoyThrow);
        else {
          return false;
        }
      } else {
        return base.IsThrow;
      }
    }
  }

  public override bool IsShoot {
    get {
      if (isLock) {
        return false;
      }

      if (Type == ControlType.joy) {
        if (multiHandl != null) {
          return multiHandl.IsButton (JoyFire);
        } else {
          return false;
        }
      } else {
        return base.IsShoot;
      }
    }
  }

  public override bool IsBack {
    get {
      if (isLock) {
        return false;
      }

      if (Type == ControlType.joy) {
        if (multiHandl != null) {
          return multiHandl.IsButton (JoyBack);
        } else {
          return false;
        }
      } else {
        return base.IsBack;
      }
    }
  }

  public override bool IsJumpPressDown {
    get {
      if (isLock) {
        return false;
      }

      if (Type == ControlType.joy) {
        if (multiHandl != null) {
          // The PressDown variants ask IsButtonPress, while the matching hold properties ask
          // IsButton with the same button name.
          return multiHandl.IsButtonPress (JoyJump);
        } else {
          return false;
        }
      } else {
        return base.IsJumpPressDown;
      }
    }
  }

  public override bool IsThrowPressDown {
    get {
      if (isLock) {
        return false;
      }

      if (Type == ControlType.joy) {
        if (multiHandl != null) {
          return multiHandl.IsButtonPress (JoyThrow);
        } else {
          return false;
        }
      } else {
        return base.IsThrowPressDown;
      }
    }
  }

  public override bool IsShootPressDown {
    get {
      if (isLock) {
        return false;
      }

      if (Type == ControlType.joy) {
        if (multiHandl != null) {
          return multiHandl.IsButtonPress (JoyFire);
        } else {
          return false;
        }
      } else {
        return base.IsShootPressDown;
      }
    }
  }

  public override bool IsBackPressDown {
    get {
      if (isLock) {
        return false;
      }

      if (Type == ControlType.joy) {
        if (multiHandl != null) {
          return multiHandl.IsButtonPress (JoyBack);
        } else {
          return false;
        }
      } else {
        return base.IsBackPressDown;
      }
    }
  }
  #endregion

  ~MultiPlayerControl () {
    if (controlHandling != null) {
      controlHandling.evtAddControl    -= EventAddControl;
      controlHandling.evtRemoveControl -= EventRemoveControl;
    }
  }

  /// <summary>
  /// Equal when the slot index and the type match; a null on either side gives false, so two nulls
  /// do not compare equal.
  /// </summary>
  public static bool Compare (MultiPlayerControl a, MultiPlayerControl b) {
    if (a == null || b == null) {
      return false;
    }

    return (a.controlIndex == b.controlIndex && a.Type == b.Type);
  }

  /// <summary>
  /// True only when the multi handler is bound to that exact ControlBase instance, tested by
  /// reference.
  /// </summary>
  public static bool Compare (MultiPlayerControl a, ControlBase cb) {
    if (a == null || a.multiHandl == null || cb == null) {
      return false;
    }
    if (ReferenceEquals (a.multiHandl.control, cb)) {
      return true;
    }
    return false;
  }

  /// <summary>
  /// keys takes the same List reference as pc, so SetKeyKeyboard or SetKeyJoy on either object
  /// changes both. The Joy names are read from that list, so they are filled even when pc was
  /// initialized as a keyboard.
  /// </summary>
  private void Copy (PropertyControl pc) {
    keys      = pc.keys;
    KeyLeft   = pc.KeyLeft;
    KeyRight  = pc.KeyRight;
    KeyUp     = pc.KeyUp;
    KeyDown   = pc.KeyDown;
    KeyFire   = pc.KeyFire;
    KeyJump   = pc.KeyJump;
    KeyThrow  = pc.KeyThrow;
    JoyFire   = GetKeyJoy(PropertyKey.KeyType.fire);
    JoyJump   = GetKeyJoy(PropertyKey.KeyType.jump);
    JoyThrow  = GetKeyJoy(PropertyKey.KeyType.gunThrow);
    JoyBack   = GetKeyJoy(PropertyKey.KeyType.back);
    Type      = pc.Type;
  }

  /// <summary>
  /// Binds only while no device is bound, so the first added device whose id matches controlIndex
  /// wins and later matches are ignored until it is removed.
  /// </summary>
  private void EventAddControl (ControlBase cb) {
    if (multiHandl != null && controlHandling != null && multiHandl.control == null) {
      if (cb.id == controlIndex) {
        multiHandl.control = cb;
      }
    }
  }

  /// <summary>
  /// Unbinds only when ControlBase.Compare matches the removed device against the bound one; other
  /// removals leave the binding alone.
  /// </summary>
  private void EventRemoveControl (ControlBase cb) {
    if (multiHandl != null && controlHandling != null && multiHandl.control != null) {
      if (multiHandl.control.Compare (cb)) {
        multiHandl.control = null;
      }
    }
  }
}
}
