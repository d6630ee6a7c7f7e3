/*
 * Persistent singleton that holds music and effect volumes, vsync and the virtual-control
 * visibility flag in one XML.MusicSound object. Start loads that object from PlayerPrefs, or
 * creates defaults and saves them when nothing is stored. Each setter changes the object and then
 * re-serializes all of it under one key. The volumeFX, vsync and vcontrolAlwayShow getters return
 * zero or false while nothing is loaded.
 */
using System.IO;
using System.Timers;
using System.Xml.Serialization;
using Calretro.Game.Inputs.MusicSound.XML;
using Calretro.Game.Singleton;
using UnityEngine;

namespace Calretro.Game.Inputs.MusicSound {
public class Preferency : SingleDontDestroy<Preferency> {

  /// <summary>
  /// Used only as a PlayerPrefs key, not as a file path.
  /// </summary>
  private static readonly string DATA_MUSIC_SOUND = "/Data/musicsound.xml";
  private XML.MusicSound musicSound;

  #region SET \ GET
  public float volumeMusic {
    get { return musicSound.volume.music; }
    set {
      musicSound.volume.music = value;
      SaveProperty();
    }
  }

  public float volumeFX {
    get {
      if (musicSound == null) {
        return 0f;
      }
      return musicSound.volume.sound;
    }
    set {
      musicSound.volume.sound = value;
      SaveProperty();
    }
  }

  public int vsync {
    get {
      if (musicSound != null) {
        // Saved data without a screen element deserializes with screen null, so one is created
        // here; the getter does not save it.
        if (musicSound.screen == null) {
          musicSound.screen = CreateScreen();
        }
        return musicSound.screen.vsync;
      }
      return 0;
    }
    set {
      if (musicSound.screen == null) {
        musicSound.screen = CreateScreen();
      }
      musicSound.screen.vsync = value;
      SaveProperty();
    }
  }

  public bool vcontrolAlwayShow {
    get {
      return (musicSound !=null && musicSound.vcontrolAlwayShow);
    }
    set {
      // Writes made before anything is loaded are dropped and nothing is saved.
      if (musicSound != null) {
        musicSound.vcontrolAlwayShow = value;
        SaveProperty();
      }
    }
  }
  #endregion

  public void Start() {
    LoadProperty();
  }

  /// <summary>
  /// The whole object is serialized to memory, turned into a string by Utils and stored. ToArray
  /// still returns the buffer after Close.
  /// </summary>
  public void SaveProperty() {
    XmlSerializer xmlSerializer = new XmlSerializer(typeof(XML.MusicSound));
    MemoryStream ms = new MemoryStream();
    xmlSerializer.Serialize(ms, musicSound);
    ms.Flush();
    ms.Close();
    PlayerPrefs.SetString(DATA_MUSIC_SOUND, Utils.GetStringFromBytes(ms.ToArray()));
  }

  private void LoadProperty() {
    XmlSerializer xmlSerializer = new XmlSerializer(typeof(XML.MusicSound));
    string data = PlayerPrefs.GetString(DATA_MUSIC_SOUND, string.Empty);
    // A missing or empty entry falls through to defaults, which are saved at once, so the next
    // load finds data.
    if (!string.IsNullOrEmpty(data)) {
      MemoryStream memoryStream = new MemoryStream(Utils.GetBytesArray(data));
      memoryStream.Flush();
      musicSound = xmlSerializer.Deserialize(memoryStream) as XML.MusicSound;
      memoryStream.Close();
    } else {
      CreateDefaultProp();
      SaveProperty();
    }
  }

  /// <summary>
  /// The defaults are 0.7 for both volumes, vsync 0, and vcontrolAlwayShow left false.
  /// </summary>
  private void CreateDefaultProp() {
    musicSound         = new XML.MusicSound ();
    musicSound.volume  = new Volume();
    musicSound.volume.music = 0.7f;
    musicSound.volume.sound = 0.7f;
    musicSound.screen       = CreateScreen();
  }

  private XML.Screen CreateScreen() {
    XML.Screen s  = new XML.Screen ();
    s.vsync   = 0;
    return s;
  }

} // CLASS
} // NAMESPACE
