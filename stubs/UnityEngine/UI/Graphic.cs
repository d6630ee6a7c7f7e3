// Stand-in for UnityEngine.UI's Graphic, MaskableGraphic, Text, Image, TextGenerator and TextGenerationSettings (Unity
// engine, not rebuilt): plain data, nothing is drawn; text sizes are estimated from character counts and font size.
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;

        /// <summary>The object's RectTransform (Unity guarantees one on every Graphic; added here when missing).</summary>
        public RectTransform rectTransform
        {
            get { return transform as RectTransform ?? GetComponent<RectTransform>() ?? gameObject.AddComponent<RectTransform>(); }
        }

        public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
    }

    public class Text : MaskableGraphic
    {
        public virtual string text { get; set; } = "";
        public int fontSize { get; set; } = 14;
        public float lineSpacing { get; set; } = 1f;

        public TextGenerationSettings GetGenerationSettings(Vector2 extents)
        {
            var c = canvas;
            return new TextGenerationSettings
            {
                generationExtents = extents,
                fontSize = fontSize,
                lineSpacing = lineSpacing,
                color = color,
                scaleFactor = c != null ? c.scaleFactor : 1f,
                pivot = rectTransform.pivot,
            };
        }
    }

    public struct TextGenerationSettings
    {
        public Color color;
        public int fontSize;
        public float lineSpacing;
        public float scaleFactor;
        public Vector2 generationExtents;
        public Vector2 pivot;
    }

    /// <summary>Estimates text size: each character is half the font size wide, each line the font size times line spacing high (in pixels, times scaleFactor, as Unity's generator returns).</summary>
    public class TextGenerator
    {
        /// <summary>
        /// Every character here is half the font size wide. Unity measures each glyph of the font,
        /// so real widths differ.
        /// </summary>
        const float CharWidth = 0.5f;

        static string[] Lines(string s) { return (s ?? "").Split('\n'); }

        public float GetPreferredWidth(string str, TextGenerationSettings settings)
        {
            return Lines(str).Max(l => l.TrimEnd('\r').Length) * settings.fontSize * CharWidth * Scale(settings);
        }

        public float GetPreferredHeight(string str, TextGenerationSettings settings)
        {
            return Lines(str).Length * settings.fontSize * (settings.lineSpacing == 0f ? 1f : settings.lineSpacing) * Scale(settings);
        }

        static float Scale(TextGenerationSettings s) { return s.scaleFactor > 0f ? s.scaleFactor : 1f; }
    }
}
