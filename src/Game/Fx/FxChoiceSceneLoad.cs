/*
 * Hides the mouse cursor, waits time seconds after start, then hands sceneName to FxLoaderView to
 * load.
 */
using System.Collections;

using UnityEngine;
namespace Calretro.Game.Fx
{
    public class FxChoiceSceneLoad : MonoBehaviour
    {
        public string sceneName;
        public float time;

        public IEnumerator Start()
        {
            Cursor.visible = false;
            yield return new WaitForSeconds(time);
            FxLoaderView.LoadScene(sceneName);
        }
    }
}
