using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

namespace Calretro.Game.Gui.Multiplayer.ModeOptions.XML
{
    [XmlRoot("modes")]
    public class Modesdoc
    {
        public const string DATA_PATH = "/Data/modes.xml";

        [XmlElement("mode")]
        public List<Mode> modes = new List<Mode>();

        private static string path
        {
            get { return Application.persistentDataPath + DATA_PATH; }
        }

        public static void Save(Modesdoc doc)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var s = new FileStream(path, FileMode.Create))
            {
                new XmlSerializer(typeof(Modesdoc)).Serialize(s, doc);
            }
        }

        public static Modesdoc Load()
        {
            if (!File.Exists(path)) return new Modesdoc();
            using (var s = new FileStream(path, FileMode.Open))
            {
                return new XmlSerializer(typeof(Modesdoc)).Deserialize(s) as Modesdoc;
            }
        }

        public Mode GetMode(MatchTypes type)
        {
            Mode mode = modes.Find(x => x.type == type);
            if (mode == null)
            {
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
