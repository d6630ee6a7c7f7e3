/*
 * XML-serialized multiplayer mode settings, read and written at DATA_PATH through SaveCode. Load
 * falls back to an empty document when loading fails. GetMode returns the entry for a match type,
 * creating one with defaults if needed, so a later Save writes it out.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Calretro.Game.SaveDatas;

namespace Calretro.Game.Gui.Multiplayer.ModeOptions.XML
{
    [XmlRoot("modes")]
    public class Modesdoc
    {
        public const string DATA_PATH = "/Data/modes.xml";

        [XmlElement("mode")]
        public List<Mode> modes = new List<Mode>();

        public static void Save(Modesdoc doc)
        {
            var saver = new SaveCode<Modesdoc>(DATA_PATH);
            saver.document = doc;
            saver.Save();
        }

        public static Modesdoc Load()
        {
            var saver = new SaveCode<Modesdoc>(DATA_PATH);
            // A failed load gives a new Modesdoc with no modes, not null.
            return saver.Load() ? saver.document : new Modesdoc();
        }

        public Mode GetMode(MatchTypes type)
        {
            // Find returns the first match, so if the file holds duplicate types, only the first
            // is used.
            Mode mode = modes.Find(x => x.type == type);
            if (mode == null)
            {
                // The defaults come from the field initializers: knife and grenade on, bestOff 5.
                mode = new Mode();
                mode.type = type;
                modes.Add(mode);
            }
            return mode;
        }
    }

    public class Mode
    {
        // the UIModeUnit.nameMode of each option's row
        public const string PROP_NAME_KNIFE = "knife";
        /// <summary>
        /// These constants are also the XML attribute names, so changing one changes the file
        /// format.
        /// </summary>
        public const string PROP_NAME_BEST_OFF = "bestOff";
        public const string PROP_NAME_GRENADE = "grenade";

        [XmlAttribute("type")]
        public MatchTypes type;
        [XmlAttribute(PROP_NAME_KNIFE)]
        public bool knife = true;
        [XmlAttribute(PROP_NAME_BEST_OFF)]
        public int bestOff = 5;
        [XmlAttribute(PROP_NAME_GRENADE)]
        public bool grenade = true;
    }
}
