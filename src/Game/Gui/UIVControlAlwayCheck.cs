/*
 * Binds a UI Toggle to the saved flag for always showing the virtual control: Start loads the flag
 * into the toggle, and OnChangeVisible writes it back.
 */
using Calretro.Game.Inputs.VControl;
using Calretro.Game.Inputs.MusicSound;
using UnityEngine;
using UnityEngine.UI;
using Calretro.Game.Singleton;

namespace Calretro.Game.Gui {
public class UIVControlAlwayCheck : MonoBehaviour {

  private UnityEngine.UI.Toggle checkBox;

  public void OnChangeVisible() {
    SingleDontDestroy<Preferency>.instance.vcontrolAlwayShow = checkBox.isOn;
  }

  public void Start() {
    checkBox = GetComponent<Toggle>();
    checkBox.isOn = SingleDontDestroy<Preferency>.instance.vcontrolAlwayShow;
  }
}
}
