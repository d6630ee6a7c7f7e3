/*
 * Defines the XML shape of the saved settings: a musicsound root with volume and screen elements
 * carrying attributes, plus a vcontrolAlwayShow element.
 */
using System.Xml.Serialization;

namespace Calretro.Game.Inputs.MusicSound.XML {
[XmlRoot ("musicsound")]
public class MusicSound {
  [XmlElement ("volume")]  public Volume volume;
  [XmlElement ("screen")]  public Screen screen;

  [XmlElement("vcontrolAlwayShow")]
  public bool  vcontrolAlwayShow;
} // CLASS


public class Volume {
  [XmlAttribute ("music")]
  public float music;

  [XmlAttribute ("sound")]
  public float sound;
}

public class Screen {
  [XmlAttribute ("vsync")]
  public int vsync;
}
} // NAMESPACE
