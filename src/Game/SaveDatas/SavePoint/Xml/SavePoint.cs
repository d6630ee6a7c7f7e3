/*
 * Defines the XML shapes used to store a checkpoint on disk and the static helpers that read and
 * write it through SaveCode at one fixed path. SavePoint is the root document; DataGuyProperty
 * holds one player's loadout, and BlueCollections is the serializable form of a collected
 * blueprint. blueprintConvert converts between BlueCollections entries and BlueprintCollect
 * components in both directions. Besides full checkpoints, the same file can hold a marker
 * document (only a level name, or a default flag), and SavePointData.MakeCheckpoint turns such a
 * marker into no snapshot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Calretro.Game.Blueprint;
using Calretro.Game.Camera;
using Calretro.Game.Fx;
using UnityEngine;

namespace Calretro.Game.SaveDatas.SavePoint.Xml
{
    /// <summary>
    /// Serializable copy of a BlueprintCollect, holding only its nameId and type as XML attributes,
    /// because a component itself cannot be stored in the file.
    /// </summary>
    public class BlueCollections
    {
        [XmlAttribute]
        public string nameId;
        [XmlAttribute]
        public Map.Xml.Blueprint.Type type;

        public BlueCollections(BlueprintCollect blue)
        {
            this.nameId = blue.nameId;
            this.type = blue.type;
        }

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to create instances while
        /// reading.
        /// </summary>
        public BlueCollections()
        {
        }
    }

    [Serializable]
    public class DataGuyProperty
    {
        [XmlElement]
        public string gunA;
        [XmlElement]
        public string gunB;
        [XmlElement]
        public string gunBig;

        [XmlElement]
        public bool isJet;
        [XmlElement]
        public bool isHelmet;
        [XmlElement]
        public bool isShoes;

        [XmlElement]
        public int jetCount;
        [XmlElement]
        public Vector2 jetBoxPos;

        [XmlElement]
        public string guyName;
        [XmlElement]
        public int guyId;

        public DataGuyProperty(string gunA, string gunB, string gunBig, bool isJet, bool isHelmet, bool isShoes, int jetCount, Vector2 jetBoxPos, string guyName, int guyId)
        {
            this.gunA = gunA;
            this.gunB = gunB;
            this.gunBig = gunBig;

            this.isJet = isJet;
            this.isHelmet = isHelmet;
            this.isShoes = isShoes;

            this.jetCount = jetCount;
            this.jetBoxPos = jetBoxPos;

            this.guyName = guyName;
            this.guyId = guyId;
        }

        public DataGuyProperty()
        {

        }
    }

    /// <summary>
    /// The root element is named "savePoint", so files written by earlier saves must use that
    /// element name to load.
    /// </summary>
    [XmlRoot("savePoint")]
    public class SavePoint
    {
        /// <summary>
        /// Every load and save here uses this one path, so a marker save replaces the last full
        /// checkpoint on disk.
        /// </summary>
        private static readonly string DATA_MAP = "/Data/spd.xml";

        [XmlElement]
        public int coinsCollected;
        [XmlElement]
        public string levelName;
        [XmlElement]
        public int grenadeCurrentThrow;

        [XmlElement]
        public Vector2 toPosition;
        [XmlElement]
        public Vector2 cameraToPosition;
        [XmlElement]
        public string teleportName;//Obiekt z ktorym gracz zrobil intencje a ten wykonal ruch
        [XmlElement]
        public string moveLimitZone;//Zona (area id ) do ktorej ma poruszyc kamera

        [XmlElement]
        public List<BgMove.Datas> allBgMove;

        [XmlElement]
        public List<DataGuyProperty> guyData;
        [XmlElement]
        public List<string> currentWeaponsCollected;
        [XmlElement]
        public List<BlueCollections> currentBlueprintCollected;

        [XmlElement]
        public bool isOnlyLoadLevel;
        [XmlElement]
        public bool isDefault;

        /// <summary>
        /// Kept out of the XML; only currentBlueprintCollected is stored.
        /// </summary>
        [XmlIgnore]
        public List<BlueprintCollect> blueprintConvert
        {
            get
            {
                // Always returns a list, empty when nothing is stored.
                List<BlueprintCollect> blues = new List<BlueprintCollect>();
                if (currentBlueprintCollected != null && currentBlueprintCollected.Count > 0)
                {
                    foreach (BlueCollections saved in currentBlueprintCollected)
                    {
                        // Each read creates one new GameObject per stored entry, so two saved
                        // blueprints give two new objects on every call.
                        GameObject gObj = new GameObject("Save Point - Blueprint");
                        BlueprintCollect blue = gObj.AddComponent<BlueprintCollect>();
                        blue.nameId = saved.nameId;
                        blue.type = saved.type;
                        blues.Add(blue);
                    }
                }
                return blues;
            }
            set
            {
                // A null or empty value keeps the previously stored entries instead of clearing
                // them.
                if (value == null || value.Count < 1)
                    return;

                List<BlueCollections> blues = new List<BlueCollections>();
                foreach (BlueprintCollect blue in value)
                {
                    blues.Add(new BlueCollections(blue));
                }
                currentBlueprintCollected = blues;
            }
        }

        public SavePoint() { }
        public static SavePoint Load()
        {
            SaveCode<SavePoint> saver = new SaveCode<SavePoint>(SavePoint.DATA_MAP);
            SavePoint resultData = null;
            // Returns null when the file cannot be loaded; otherwise every serialized field is
            // copied into a fresh instance.
            if (saver.Load())
            {
                resultData = new SavePoint();
                resultData.coinsCollected = saver.document.coinsCollected;
                resultData.levelName = saver.document.levelName;
                resultData.grenadeCurrentThrow = saver.document.grenadeCurrentThrow;
                resultData.toPosition = saver.document.toPosition;
                resultData.cameraToPosition = saver.document.cameraToPosition;
                resultData.teleportName = saver.document.teleportName;
                resultData.moveLimitZone = saver.document.moveLimitZone;
                resultData.allBgMove = saver.document.allBgMove;

                resultData.guyData = saver.document.guyData;
                resultData.currentWeaponsCollected = saver.document.currentWeaponsCollected;
                resultData.currentBlueprintCollected = saver.document.currentBlueprintCollected;

                resultData.isOnlyLoadLevel = saver.document.isOnlyLoadLevel;
                resultData.isDefault = saver.document.isDefault;
            }
            return resultData;
        }

        /// <summary>
        /// Writes a document with only the level name and isOnlyLoadLevel set, replacing any full
        /// checkpoint in the file.
        /// </summary>
        public static bool SavePointOnlyLevel(string levelName)
        {
            SaveCode<SavePoint> saver = new SaveCode<SavePoint>(SavePoint.DATA_MAP);
            saver.document = new SavePoint();
            saver.document.isOnlyLoadLevel = true;
            saver.document.levelName = levelName;
            return saver.Save();
        }

        /// <summary>
        /// Writes a document with only isDefault set; MakeCheckpoint returns null for it.
        /// </summary>
        public static bool SavePointDefault()
        {
            SaveCode<SavePoint> saver = new SaveCode<SavePoint>(SavePoint.DATA_MAP);
            saver.document = new SavePoint();
            saver.document.isDefault = true;
            return saver.Save();
        }

        public SavePoint SaveToXml()
        {
            SaveCode<SavePoint> saver = new SaveCode<SavePoint>(SavePoint.DATA_MAP);
            saver.document = new SavePoint();
            saver.document.coinsCollected = this.coinsCollected;
            saver.document.levelName = this.levelName;
            saver.document.grenadeCurrentThrow = this.grenadeCurrentThrow;
            saver.document.toPosition = this.toPosition;
            saver.document.cameraToPosition = this.cameraToPosition;
            saver.document.teleportName = this.teleportName;
            saver.document.moveLimitZone = this.moveLimitZone;
            saver.document.allBgMove = this.allBgMove;

            saver.document.guyData = this.guyData;
            saver.document.currentWeaponsCollected = this.currentWeaponsCollected;
            saver.document.currentBlueprintCollected = this.currentBlueprintCollected;

            // Both marker flags are cleared so this document is read back as a full checkpoint.
            saver.document.isOnlyLoadLevel = false;
            saver.document.isDefault = false;

            // The result of Save is not checked; the document is returned either way.
            saver.Save();
            return saver.document;
        }
    }
}
