/*
 * Implements an on-screen touch button. Each frame it raycasts every touch through the current
 * EventSystem and sets isPress when any touch hits this object. It then steps a two-state machine
 * that swaps the sprite and sets isPressDown. While isHideButton is set, both steps are skipped,
 * so the flags keep their last values. OnEnable creates a fresh machine, so re-enabling restarts
 * in idle.
 */
#region
using Calretro.Game.State;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
#endregion

namespace Calretro.Game.Inputs.VControl {
public class VButton : MonoBehaviour {
  public enum TypesButton {
    left,
    right,
    fire,
    jump,
    throwGun,
  } ;

  public bool              isPress { get; private set; }
  public bool              isPressDown { get; private set; }
  public bool              isHideButton { get; set; }
  private States           states;
  private Sprite              imageSourceNormal;
  public Sprite imageSourcePressed;
  private Image            img;
  private GraphicRaycaster canvas;
  private GameObject       gObj;
  public TypesButton       type;

  public void OnEnable() {
    states = new States(StIdle, true);
  }

  private void Start() {
    img = GetComponent<Image>();
    gObj = this.gameObject;
    // The sprite the Image starts with is kept so StIdle can restore it after a press.
    imageSourceNormal = img.sprite;
  }

  private void Update() {
    if (isHideButton) {
      return;
    }
    CheckPress();
    if (states) {
      states.Update();
    }
  }

  private void CheckPress() {
    // Reset each frame, so isPress is false when there are no touches; one touch hitting is enough
    // among several.
    isPress = false;

    for (int i=0; i<Input.touchCount; i++) {
      Touch t                     = Input.GetTouch (i);
      PointerEventData cursor     = new PointerEventData(EventSystem.current);
      cursor.position             = new Vector2(t.position.x, t.position.y);
      List<RaycastResult> objectsHit = new List<RaycastResult>();
      // The whole hit list is searched, so the button counts as pressed even when other UI lies
      // above it.
      EventSystem.current.RaycastAll(cursor, objectsHit);
      foreach (RaycastResult r in objectsHit) {
        if (gObj == r.gameObject) {
          isPress = true;
          break;
        }
      }
    }
  }

  private IEnumerator<bool> StIdle() {
    img.sprite    = imageSourceNormal;
    isPressDown   = false;

    // isPressDown stays true for the whole hold, not only its first frame; it is cleared when
    // StIdle starts.
    while (true) {
      if (isPress) {
        states.SetState(StPressed);
        break;
      }
      yield return true;
    }
  }

  private IEnumerator<bool> StPressed() {
    img.sprite      = imageSourcePressed;
    isPressDown     = true;

    // The do-while yields before testing, so the pressed sprite shows for at least one frame even
    // after a very short touch.
    do {
      yield return true;
    } while (isPress);
    states.SetState(StIdle);
  }
} // VButton
} // Calretro.Game.Inputs.VControl
