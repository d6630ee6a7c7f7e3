using System.Xml.Serialization;
using System.Collections.Generic;

namespace Calretro.Game.Anim
{
    /// <summary>
    /// One clip of an animation: its cells in play order; loops unless loop="false".
    /// </summary>
    public class AnimClip
    {
        [XmlAttribute("name")]
        public string name;
        [XmlAttribute("loop")]
        public bool loop = true;
        /// <summary>
        /// Each cell element is one entry, kept in file order. A clip with no cells is ignored by
        /// AnimSprite.Play.
        /// </summary>
        [XmlElement("cell")]
        public List<AnimCell> cells = new List<AnimCell>();

        public override string ToString()
        {
            return string.Format("[AnimClip: {0}; cells: {1}; loop: {2}]", name, cells.Count, loop);
        }
    }
}
