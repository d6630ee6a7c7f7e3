/*
 * Component whose Start and Update hooks are both empty, so it adds no runtime behaviour.
 */
using UnityEngine;

namespace Calretro.Game.Gui.Units
{
    public class UIUnitFullscreen : MonoBehaviour
    {
        void Start ()
        {
        }
        void Update () {
        }
    }
}
