/*
 * Reads logical buttons and directions from one ControlBase; the static helpers return false or
 * zero for a null pad, and ControllerHandling reuses them for its any-pad queries.
 */
using Calretro.Game.ControlPad.Pads;

namespace Calretro.Game.Inputs {
/// <summary>
/// One pad (null while unplugged): logical buttons, stick and d-pad.
/// </summary>
public class ControllerHandlingMulti {
  public ControlBase control { get; set; }

  public float JoyHorizontal { get { return Horizontal (control); } }
  public bool  JoyUp         { get { return Vertical (control) > 0; } }
  public bool  JoyDown       { get { return Vertical (control) < 0; } }

  public bool IsButton      (string name) { return Button (control, name, 0); }
  public bool IsButtonPress (string name) { return Button (control, name, 1); }

  /// <summary>
  /// The analog stick wins whenever it is off zero; otherwise the d-pad gives -1 or 1 with left
  /// taking precedence, so stick 0 with both left and right held reads -1.
  /// </summary>
  public static float Horizontal (ControlBase c) {
    if (c == null) {
      return 0;
    }
    return c.stickLeftHorizontal != 0 ? c.stickLeftHorizontal : c.isDPadLeft ? -1 : c.isDPadRight ? 1 : 0;
  }

  /// <summary>Up is positive.</summary>
  public static float Vertical (ControlBase c) {
    if (c == null) {
      return 0;
    }
    // Same rule as Horizontal with up first: stick 0 with d-pad up gives 1, and d-pad down alone
    // gives -1.
    return c.stickLeftVertical != 0 ? c.stickLeftVertical : c.isDPadUp ? 1 : c.isDPadDown ? -1 : 0;
  }

  /// <summary>kind: 0 held, 1 pressed in this frame, 2 released in this frame.</summary>
  public static bool Button (ControlBase c, string name, int kind) {
    if (c == null) {
      return false;
    }
    switch (name) {
    case "A":     return kind == 0 ? c.isButtonA     : kind == 1 ? c.isButtonPressA     : c.isButtonUpA;
    case "B":     return kind == 0 ? c.isButtonB     : kind == 1 ? c.isButtonPressB     : c.isButtonUpB;
    case "X":     return kind == 0 ? c.isButtonX     : kind == 1 ? c.isButtonPressX     : c.isButtonUpX;
    case "Y":     return kind == 0 ? c.isButtonY     : kind == 1 ? c.isButtonPressY     : c.isButtonUpY;
    case "LB":    return kind == 0 ? c.isButtonLeft  : kind == 1 ? c.isButtonPressLeft  : c.isButtonUpLeft;
    case "RB":    return kind == 0 ? c.isButtonRight : kind == 1 ? c.isButtonPressRight : c.isButtonUpRight;
    case "Back":  return kind == 0 ? c.isButtonBack  : kind == 1 ? c.isButtonPressBack  : c.isButtonUpBack;
    case "Start": return kind == 0 ? c.isButtonStart : kind == 1 ? c.isButtonPressStart : c.isButtonUpStart;
    }
    return false;
  }
}
}
