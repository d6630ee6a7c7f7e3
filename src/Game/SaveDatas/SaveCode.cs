/*
 * Loads and saves one XML document of type T at a path under Application.persistentDataPath. The
 * document starts as a new T, so callers can use it before, or without, a successful Load.
 * Failures return false instead of throwing and are logged only when viewLog is set.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

namespace Calretro.Game.SaveDatas
{
    /// <summary>
    /// Dokument xml zapisany pod Application.persistentDataPath + relPath
    /// </summary>
    public class SaveCode<T> where T : new()
    {
        private readonly string path;
        private readonly bool viewLog;

        public T document;

        public SaveCode(string relPath, bool viewLog = false)
        {
            this.path = Application.persistentDataPath + relPath;
            this.viewLog = viewLog;
            this.document = new T();
        }

        public bool Load()
        {
            // A missing file keeps the current document and returns false.
            if (!File.Exists(path))
                return false;
            try
            {
                using (StreamReader reader = new StreamReader(path))
                {
                    document = (T)new XmlSerializer(typeof(T)).Deserialize(reader);
                }
            }
            catch (Exception e)
            {
                if (viewLog) Debug.LogWarning(string.Format("[SaveCode] {0}: {1}", path, e.Message));
                // An unreadable file resets the document to a new T, so the caller sees an empty
                // one.
                document = new T();
                return false;
            }
            if (viewLog) Debug.Log(string.Format("[SaveCode] load {0}", path));
            return document != null;
        }

        public bool Save()
        {
            try
            {
                // Creates the folder first, since a first save can come before the folder exists.
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                using (StreamWriter writer = new StreamWriter(path))
                {
                    new XmlSerializer(typeof(T)).Serialize(writer, document);
                }
            }
            catch (Exception e)
            {
                if (viewLog) Debug.LogWarning(string.Format("[SaveCode] {0}: {1}", path, e.Message));
                return false;
            }
            if (viewLog) Debug.Log(string.Format("[SaveCode] save {0}", path));
            return true;
        }
    }
}
