/*
 * One step of an XML-described animation, read from attributes on its element: an id, a wait time,
 * an action name, a position and a free parameter string.
 */
using System.Xml.Serialization;
using UnityEngine;

namespace Calretro.Game.Anim
{
    public class AnimCell
    {
        [XmlAttribute("id")]
        public int id;
        [XmlAttribute("waitTime")]
        public float waitTime;
        [XmlAttribute("action")]
        public string action;
        [XmlAttribute("posx")]
        public float posx;
        [XmlAttribute("posy")]
        public float posy;
        [XmlAttribute("param")]
        public string param;

        /// <summary>
        /// Only the id and wait time are printed.
        /// </summary>
        public override string ToString()
        {
            return string.Format("[AnimCell: id{0}; wait time: {1}]", id, waitTime);
        }
    }
}
