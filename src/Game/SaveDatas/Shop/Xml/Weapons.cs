/*
 * Owns the serialized list of guns, written as repeated "gun" elements. Its three XmlIgnore views
 * give ids, names or the Gun objects themselves. Each getter builds a fresh LinkedList on every
 * read, so editing a returned list does not change guns.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

namespace Calretro.Game.SaveDatas.Shop.Xml
{
    public class Weapons
    {
        [XmlElement("gun")] public List<Gun> guns;
        [XmlIgnore] public LinkedList<int> actives
        {
            get
            {
                var l = new LinkedList<int>();
                foreach (var g in guns)
                {
                    // Ids come from a name lookup rather than Gun.Id, so guns deserialized from
                    // XML, whose Id stays 0, still resolve. Unknown names are logged and left out
                    // of the list.
                    int rs = Gun.GunIndedByName(g.name); 
                    if(rs > 0) l.AddLast(rs);
                    else Debug.LogError(String.Format("error active guns index: {0}",g.name));
                }
                return l;
            }
        }
        [XmlIgnore] public LinkedList<string> activesByName
        {
            get
            {
                var l = new LinkedList<string>();
                foreach (var g in guns) l.AddLast(g.name);
                return l;
            }
        }
        [XmlIgnore] public LinkedList<Gun> activesGuns
        {
            get
            {
                var l = new LinkedList<Gun>();
                foreach (var g in guns) l.AddLast(g);
                return l;
            }
        }

        public Weapons()
        {
        }
    }
}
