/*
 * Maps one translation element; lang is nullable, and XmlSerializer's Specified convention omits
 * the lang attribute when it is null, so the langXml getter, which reads Value, is not used in
 * that case.
 */
using System.Xml.Serialization;
using UnityEngine;

namespace Calretro.Game.Languages.XML
{
    public class Translation
    {
        [XmlAttribute("lang")]
        public SystemLanguage langXml { get { return lang.Value; } set { lang = value; } }
        public bool langXmlSpecified { get { return lang != null; } set { } }
        [XmlIgnore]
        public SystemLanguage? lang;

        [XmlAttribute("val")]
        public string value;
    }
}
