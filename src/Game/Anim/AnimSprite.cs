using System.IO;
using System.Xml.Serialization;
using System.Collections.Generic;
using UnityEngine;

namespace Calretro.Game.Anim
{
    /// <summary>
    /// Sprite-sheet player: plays the clips of an AnimationInfo XML (Resources/animationName) on the renderer of
    /// its object. A cell shows the sheet frame "id" (texture offset of the material), lasts "waitTime" seconds of
    /// game time, and when it is reached its "action" is sent as a message (with "param" if it has one) to the
    /// object. A clip loops or stops on its last cell as its "loop" says.
    /// </summary>
    public class AnimSprite : MonoBehaviour
    {
        public static readonly string TEXTURE_NAME = "_MainTex";
        /// <summary>
        /// Parsed files are shared by all instances, keyed by resource name. A missing file is
        /// stored as null, so it is looked up and warned about only once.
        /// </summary>
        private static readonly Dictionary<string, AnimationInfo> loaded = new Dictionary<string, AnimationInfo>();
        /// <summary>
        /// Keys "file/clip" of clips already reported, so each missing clip is logged once.
        /// </summary>
        private static readonly HashSet<string> missing = new HashSet<string>();

        [Tooltip("clips file in Resources, e.g. Anim/guy")]
        public string animationName;
        [Tooltip("play the default clip (defaultClip, else idle) from Awake")]
        public bool isDefoultIdle = true;

        private AnimationInfo info;
        private AnimClip clip;
        private Renderer render;
        private Material defaultMaterial;
        private Material material;
        private bool isInitiated;

        public string CurrentClipName { get; private set; } = "";
        /// <summary>Index of the current cell in the clip.</summary>
        public int CurrentClipIndex { get; private set; }
        /// <summary>Time spent in the current cell.</summary>
        public float CurrentClipTime { get; private set; }
        /// <summary>The clip played before the current one.</summary>
        public string LastClipName { get; private set; } = "";
        /// <summary>The clip has reached its last cell.</summary>
        public bool isEndAnimation { get; private set; }
        /// <summary>The clip's last cell has also lasted its wait time (a looping clip: one round is done).</summary>
        public bool isEndAnimAndWait { get; private set; }

        public AnimationInfo Info
        {
            get
            {
                if (this.info == null && !string.IsNullOrEmpty(animationName)) this.info = Load(animationName);
                return this.info;
            }
        }

        /// <summary>The material the cells are drawn on; null puts back the renderer's own.</summary>
        public Material currentMaterial
        {
            get { return this.material; }
            set
            {
                this.material = value ?? this.defaultMaterial;
                if (this.render != null && this.material != null) this.render.material = this.material;
                // Texture scale and offset live on the material, so the current cell is drawn
                // again on the new one.
                if (this.clip != null) ShowCell(this.clip.cells[CurrentClipIndex]);
            }
        }

        public void Awake()
        {
            // Awake is public and may run again; the renderer and its material are taken only the
            // first time.
            if (!this.isInitiated)
            {
                this.isInitiated = true;
                this.render = GetComponent<Renderer>();
                // Renderer.material gives this renderer its own instance, so the offsets set later
                // affect only this object.
                if (this.render != null) this.defaultMaterial = this.material = this.render.material;
            }

            // Skipped when a clip was already set before Awake. It falls back from defaultClip to
            // "idle" to the first clip, and plays nothing when the file has no clips.
            if (this.clip == null && isDefoultIdle && Info != null)
                Play(Info.clips.Find(x => x.name == Info.defaultClip) ?? Info.clips.Find(x => x.name == "idle") ?? (Info.clips.Count > 0 ? Info.clips[0] : null), 0, 0f);
        }

        public void Update()
        {
            var playing = this.clip;
            // A finished non-looping clip stays on its last cell and stops counting time.
            if (playing == null || (!playing.loop && isEndAnimAndWait)) return;

            CurrentClipTime += Time.deltaTime;
            // at most one round a frame; an action may change the clip
            for (int step = 0; step <= playing.cells.Count && this.clip == playing; step++)
            {
                float wait = playing.cells[CurrentClipIndex].waitTime;
                if (CurrentClipTime < wait) break;

                if (CurrentClipIndex + 1 < playing.cells.Count)
                {
                    // Overshoot is carried into the next cell. For example, wait 0.1 with time
                    // 0.25 enters the next cell with 0.15.
                    CurrentClipTime -= wait;
                    EnterCell(CurrentClipIndex + 1);
                }
                else
                {
                    // In a looping clip this flag, and isEndAnimation, stay true after the wrap
                    // until Play or ResetAnimationFull clears them.
                    isEndAnimAndWait = true;
                    // Holds the time at the last cell's full wait.
                    if (!playing.loop) { CurrentClipTime = wait; break; }
                    CurrentClipTime -= wait;
                    EnterCell(0);
                }
            }
        }

        /// <summary>Plays the clip from the cell; nothing happens when that clip already plays.</summary>
        public void SetAnimationClip(string name, int cellIndex = 0)
        {
            // Compares by name only. To restart the same clip, call ResetAnimationFull first or
            // use SetAnimationClipAndTime.
            if (this.clip != null && this.clip.name == name) return;
            Play(FindClip(name), cellIndex, 0f);
        }

        /// <summary>Puts the clip at the cell and the time spent in it (syncs a part with the body's clip).</summary>
        public void SetAnimationClipAndTime(string name, float time, int cellIndex = 0)
        {
            // Always replays, even the same clip. An unknown name leaves the current clip playing.
            Play(FindClip(name), cellIndex, time);
        }

        /// <summary>Forgets the current clip: the next SetAnimationClip starts afresh even with the same clip.</summary>
        public void ResetAnimationFull()
        {
            if (this.clip != null) LastClipName = CurrentClipName;
            this.clip = null;
            CurrentClipName = "";
            CurrentClipIndex = 0;
            CurrentClipTime = 0f;
            isEndAnimation = false;
            isEndAnimAndWait = false;
        }

        protected virtual void ShowCell(AnimCell cell)
        {
            var sheet = Info;
            // Without a material or a positive grid the shown frame is left as it is; this also
            // keeps the % and / below away from zero.
            if (this.material == null || sheet == null || sheet.maxColumns <= 0 || sheet.maxRows <= 0) return;

            // Frames count row by row from the top left. With 4 columns, id 6 is column 2, row 1.
            // With SizeRow 0.25 the y offset is 1 - 2*0.25 = 0.5.
            int column = cell.id % sheet.maxColumns;
            int row = cell.id / sheet.maxColumns;
            this.material.SetTextureScale(TEXTURE_NAME, new Vector2(sheet.SizeColumn, sheet.SizeRow));
            this.material.SetTextureOffset(TEXTURE_NAME, new Vector2(column * sheet.SizeColumn, 1f - (row + 1) * sheet.SizeRow));
        }

        private AnimClip FindClip(string name)
        {
            var c = Info != null ? Info.clips.Find(x => x.name == name) : null;
            if (c == null && missing.Add(animationName + "/" + name))
                Debug.LogWarningFormat("AnimSprite {0}: no clip '{1}' in '{2}'", this.name, name, animationName);
            return c;
        }

        private void Play(AnimClip newClip, int cellIndex, float time)
        {
            // Unknown or empty clips are ignored and the current clip keeps playing.
            if (newClip == null || newClip.cells.Count == 0) return;

            int index = Mathf.Clamp(cellIndex, 0, newClip.cells.Count - 1);
            // Replaying the cell already shown skips EnterCell, so its action is not sent again.
            bool isSameCell = newClip == this.clip && index == CurrentClipIndex;
            if (this.clip != null && newClip != this.clip) LastClipName = CurrentClipName;

            this.clip = newClip;
            CurrentClipName = newClip.name;
            CurrentClipTime = time;
            isEndAnimation = false;
            isEndAnimAndWait = false;

            if (isSameCell) isEndAnimation = index == newClip.cells.Count - 1;
            else EnterCell(index);
        }

        private void EnterCell(int index)
        {
            CurrentClipIndex = index;
            var cell = this.clip.cells[index];
            if (index == this.clip.cells.Count - 1) isEndAnimation = true;

            ShowCell(cell);
            if (!string.IsNullOrEmpty(cell.action))
                gameObject.SendMessage(cell.action, string.IsNullOrEmpty(cell.param) ? null : cell.param, SendMessageOptions.DontRequireReceiver);
        }

        private static AnimationInfo Load(string name)
        {
            AnimationInfo result;
            if (!loaded.TryGetValue(name, out result))
            {
                TextAsset textAsset = Resources.Load<TextAsset>(name);
                if (textAsset == null) Debug.LogWarningFormat("AnimSprite: no animation file '{0}' in Resources", name);
                else result = new XmlSerializer(typeof(AnimationInfo)).Deserialize(new StringReader(textAsset.text)) as AnimationInfo;
                // Stored even when null, so a missing file is not loaded again.
                loaded[name] = result;
            }
            return result;
        }
    }
}
