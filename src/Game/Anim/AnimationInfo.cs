/*
 * Root of an animation XML document: its clip elements, the sprite grid size, a material name and
 * the default clip, plus cell count and per-cell UV size derived from the grid.
 */
using System.Xml.Serialization;
using System.Collections.Generic;
using UnityEngine;
using Calretro.Game.Singleton;

namespace Calretro.Game.Anim
{
    [XmlRoot("animation")]
    public class AnimationInfo
    {
        [XmlElement("clip")]
        public List<AnimClip> clips = new List<AnimClip>();

        [XmlAttribute("maxColumns")]
        public int maxColumns;
        [XmlAttribute("maxRows")]
        public int maxRows;
        [XmlAttribute("materialName")]
        public string materialName;
        [XmlAttribute("defaultClip")]
        public string defaultClip;

        /// <summary>
        /// For example, 4 columns by 2 rows give 8 cells, a column size of 0.25 and a row size of
        /// 0.5.
        /// </summary>
        public int AllAnimationCells
        {
            get { return maxColumns * maxRows; }
        }

        public float SizeColumn
        {
            // This is float division, so a zero maxColumns or maxRows gives infinity rather than
            // an exception.
            get { return 1f / maxColumns; }
        }

        public float SizeRow
        {
            get { return 1f / maxRows; }
        }

        private Material m_material;

        public Material GetMaterial()
        {
            return null;
        }
    }
}
