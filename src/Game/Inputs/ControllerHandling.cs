/*
 * Treats every pad of ControlPadManager as one controller. Each query builds the list of connected
 * pads and is true when any pad matches, while the horizontal read takes the first pad with a
 * non-zero value. Attach keeps the class subscribed to whichever manager is current and forwards
 * its pad-added and pad-removed events, so listeners here survive a change of manager.
 */
using System;
using System.Collections.Generic;
using Calretro.Game.ControlPad;
using Calretro.Game.ControlPad.Pads;

namespace Calretro.Game.Inputs {
/// <summary>
/// All pads of ControlPadManager as one: logical buttons ("A", "B", "X", "Y", "LB", "RB", "Back", "Start"),
/// stick and d-pad; relays the manager's new and removed pads.
/// </summary>
public class ControllerHandling {
  public event Action<ControlBase> evtAddControl;
  public event Action<ControlBase> evtRemoveControl;

  private ControlPadManager manager;

  /// <summary>
  /// Calls Attach first, then copies the manager's slots 0 to MAX_CONTROLLS_COUNT - 1, skipping
  /// empty ones; with no manager the list is empty and every query below is false or zero.
  /// </summary>
  public List<ControlBase> pads {
    get {
      Attach ();
      List<ControlBase> list = new List<ControlBase> ();
      for (int i = 0; manager != null && i < ControlPadManager.MAX_CONTROLLS_COUNT; i++) {
        if (manager[i] != null) {
          list.Add (manager[i]);
        }
      }
      return list;
    }
  }

  public bool IsButton      (string name) { return pads.Exists (c => ControllerHandlingMulti.Button (c, name, 0)); }
  public bool IsButtonPress (string name) { return pads.Exists (c => ControllerHandlingMulti.Button (c, name, 1)); }
  public bool IsButtonUp    (string name) { return pads.Exists (c => ControllerHandlingMulti.Button (c, name, 2)); }

  public bool JoyStartPress { get { return pads.Exists (c => c.isButtonPressStart); } }
  public bool JoyBack       { get { return pads.Exists (c => c.isButtonBack); } }
  public bool JoyUp         { get { return pads.Exists (c => ControllerHandlingMulti.Vertical (c) > 0); } }
  public bool JoyDown       { get { return pads.Exists (c => ControllerHandlingMulti.Vertical (c) < 0); } }

  /// <summary>
  /// Pads are tried in slot order, so with pad 0 reading 0 and pad 1 reading -0.6 the result is
  /// -0.6.
  /// </summary>
  public float JoyHorizontal {
    get {
      foreach (ControlBase c in pads) {
        float h = ControllerHandlingMulti.Horizontal (c);
        if (h != 0) {
          return h;
        }
      }
      return 0;
    }
  }

  /// <summary>Follows ControlPadManager.instance and relays its evtNewControl / evtRemoveControl.</summary>
  public void Attach () {
    ControlPadManager m = ControlPadManager.instance;
    // Returning early when the instance is unchanged keeps the handlers from being added twice.
    if (m == manager) {
      return;
    }
    // Unsubscribing from the old manager first stops a replaced manager from still raising events
    // here.
    if (manager != null) {
      manager.evtNewControl    -= OnAdd;
      manager.evtRemoveControl -= OnRemove;
    }
    manager = m;
    if (manager != null) {
      manager.evtNewControl    += OnAdd;
      manager.evtRemoveControl += OnRemove;
    }
  }

  private void OnAdd (ControlBase cb) {
    if (evtAddControl != null) {
      evtAddControl (cb);
    }
  }

  private void OnRemove (ControlBase cb) {
    if (evtRemoveControl != null) {
      evtRemoveControl (cb);
    }
  }
}
}
