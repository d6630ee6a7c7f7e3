/*
 * At start, loads the control map XML from the streaming assets path and shows on this object's UI
 * Text the key bound to the first keyboard entry matching type, or null when that entry holds no
 * key.
 */
using UnityEngine;
using Calretro.Game.Inputs;
using System.IO;
using System.Xml.Serialization;
using UnityEngine.UI;
namespace Calretro.Game.Fx
{
    public class FxKeyboardReadtoUIText : MonoBehaviour
    {
        public PropertyKey.KeyType type;
		public void Start(){
			Text txt = GetComponent<Text> ();
			XmlSerializer ser = new	XmlSerializer(typeof(PropertyControls));
			using TextReader reader = new StreamReader(Utils.streamAssets + InputControl.DATA_MAP);
			PropertyControls allControls = ser.Deserialize (reader) as PropertyControls;
			foreach(PropertyControl c in allControls.controls){
                // Null controls and controls without a keys list are skipped instead of ending the
                // search.
                if (c != null)
                {
                    if (c.Type.Value == PropertyControl.ControlType.key)
                    {
                        if (c.keys != null)
                        {
                            foreach (PropertyKey pKey in c.keys)
                            {
                                if (pKey.Type.Value == type)
                                {
                                    txt.text = pKey.KeyValue.HasValue ? pKey.KeyValue.Value.ToString() : "null";
                                    // Returning here still disposes the reader, since its using
                                    // declaration ends with the method.
                                    return;
                                }
                            }
                        }
                    }
                }
			}
		}
    }
}
