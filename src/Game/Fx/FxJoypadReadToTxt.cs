/*
 * At start, reads the control map XML from the streaming assets path and writes the joy button of
 * the first joypad key of the chosen type into this object's TextMesh; with no match the text is
 * left unchanged.
 */
using UnityEngine;
using Calretro.Game.Inputs;
using System.IO;
using System.Xml.Serialization;

namespace Calretro.Game.Fx
{
    public class FxJoypadReadToTxt : MonoBehaviour
    {
        public PropertyKey.KeyType type;
		public void Start(){
			TextMesh txt = GetComponent<TextMesh> ();
			XmlSerializer ser = new	XmlSerializer(typeof(PropertyControls));
			using TextReader reader = new StreamReader(Utils.streamAssets + InputControl.DATA_MAP);
			PropertyControls allControls = ser.Deserialize (reader) as PropertyControls;
			foreach(PropertyControl c in allControls.controls){

				if (c.Type.Value == PropertyControl.ControlType.joy) {
					foreach(PropertyKey pKey in c.keys){
						if (pKey.Type.Value == type) {
							txt.text = pKey.joyButton;
							return;
						}
					}
				}
			}
		}
    }
}
