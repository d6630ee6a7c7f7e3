/*
 * Holds win counts per level and player, XML-serialized into one PlayerPrefs string under the
 * DATA_PATH key. Load returns an empty Points when nothing is stored. GetLevel and GetPlayer find
 * an entry by name or id or add a new one, so changes made through them last only until Save is
 * called.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

namespace Calretro.Game.Gui.Multiplayer.PointsCount.XML
{
	[XmlRoot("points")]
	public class Points
	{
		/// <summary>
		/// Used as a PlayerPrefs key, not as a file path.
		/// </summary>
		public const string DATA_PATH = "/Data/points.xml";

		[XmlElement("level")]
		public List<Level> levels;

		public static void Save(Points l)
		{
			var serializer = new XmlSerializer(typeof(Points));
			var s = new MemoryStream();
			serializer.Serialize(s, l);
			s.Flush();
			s.Close();
			// MemoryStream.ToArray still returns the written bytes after Close;
			// Utils.GetStringFromBytes turns them into the stored string, and Load reverses this
			// with Utils.GetBytesArray.
			PlayerPrefs.SetString(DATA_PATH, Utils.GetStringFromBytes(s.ToArray()));
		}

		public static Points Load()
		{
			var serializer = new XmlSerializer(typeof(Points));
			var txt = PlayerPrefs.GetString(DATA_PATH, string.Empty);
			if(!string.IsNullOrEmpty(txt)) {
				var s = new MemoryStream(Utils.GetBytesArray(txt));
				s.Flush();
				return serializer.Deserialize(s) as Points;
			}
			// A fresh Points has a null levels list, which GetLevel handles by creating the list.
			return new Points();
		}

		public Level GetLevel(string name)
		{
			if(levels == null) {
				var l = new Level();
				l.name = name;
				levels = new List<Level>();
				levels.Add(l);
				return l;
			}

			var level = levels.Find(x => x.name == name);
			if(level == null) {
				level = new Level();
				level.name = name;
				levels.Add(level);
			}
			return level;
		}
	}

	public class Level
	{
		[XmlAttribute("name")]
		public string name;
		[XmlElement("player")]
		public List<Player> players;

		public Player GetPlayer(int id)
		{
			if(players == null) {
				var p = new Player();
				p.id = id;
				p.winners = 0;
				players = new List<Player>();
				players.Add(p);
				return p;
			}

			var player = players.Find(x => x.id == id);
			if(player == null) {
				player = new Player();
				player.id = id;
				player.winners = 0;
				players.Add(player);
			}
			return player;
		}

		public void AddPlayerWinners(int id, int value)
		{
			// Creates the player entry at zero wins if it is missing, then adds value.
			var p = GetPlayer(id);
			p.winners += value;
		}
	}

	public class Player
	{
		[XmlAttribute("id")]
		public int id;
		[XmlAttribute("winners")]
		public int winners;
	}
}
