// Stand-in for TextMesh Pro: setting text rebuilds textInfo (tags stripped, one characterInfo per
// character with its box on a plain monospace grid inside the rect, vertexIndex = 4*i,
// meshInfo[0].colors32 sized to match); TMP_TextUtilities do real geometry on those boxes.
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions { TopLeft = 257, BottomLeft = 1025, BottomCenter = 1026, BottomRight = 1028 }
    public enum TMP_VertexDataUpdateFlags { Colors32 = 16 }

    public struct TMP_CharacterInfo
    {
        public int vertexIndex;
        public int materialReferenceIndex;
        public bool isVisible;
        public Vector3 topLeft, topRight, bottomLeft, bottomRight;
    }
    public struct TMP_MeshInfo
    {
        public Color32[] colors32;
    }
    public class TMP_TextInfo
    {
        public int characterCount;
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
        public TMP_MeshInfo[] meshInfo = { new TMP_MeshInfo { colors32 = new Color32[0] } };
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        static readonly Regex Tag = new Regex(@"<(/?(color|size|b|i|u|s|alpha|font|material|sprite|mark|sup|sub|cspace|voffset|line-height|mspace|nobr|link|style|align|indent|pos|rotate|space|width|gradient|uppercase|lowercase|smallcaps|noparse|br)\b[^>]*|#[0-9a-fA-F]{3,8})>");
        string textValue = "";
        float fontSizeValue = 36;
        public TMP_TextInfo textInfo { get; private set; } = new TMP_TextInfo();
        public virtual string text { get => textValue; set { textValue = value ?? ""; Rebuild(); } }
        public float fontSize { get => fontSizeValue; set { fontSizeValue = value; Rebuild(); } }
        public Material fontSharedMaterial { get; set; }
        public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;
        public int maxVisibleCharacters { get; set; } = 99999;
        public float alpha { get => color.a; set { var c = color; c.a = value; color = c; } }
        public override Color color { get => base.color; set { base.color = value; Color32 c = value; for (int i = 0; i < textInfo.meshInfo[0].colors32.Length; i++) textInfo.meshInfo[0].colors32[i] = c; } }
        /// <summary>The text without its rich text tags.</summary>
        public string GetParsedText() => Tag.Replace(textValue, "");

        /// <summary>
        /// Empty here: the real method pushes changed vertex data to the rendered mesh, while this
        /// stub keeps its colors only in textInfo.
        /// </summary>
        public void UpdateVertexData(TMP_VertexDataUpdateFlags flags) { }

        void Rebuild()
        {
            var parsed = GetParsedText();
            var info = new TMP_TextInfo { characterCount = parsed.Length, characterInfo = new TMP_CharacterInfo[parsed.Length] };
            var r = rectTransform.rect;
            // Every character gets a square fontSize box on a plain grid, ignoring alignment,
            // wrapping, maxVisibleCharacters and font metrics, all of which real TextMesh Pro
            // applies.
            float w = fontSize, h = fontSize;
            int line = 0, col = 0;
            Color32 c = color;
            for (int i = 0; i < parsed.Length; i++)
            {
                var ch = parsed[i];
                float x = r.xMin + col * w, top = r.yMax - line * h;
                info.characterInfo[i] = new TMP_CharacterInfo
                {
                    vertexIndex = 4 * i, isVisible = !char.IsWhiteSpace(ch),
                    topLeft = new Vector3(x, top), topRight = new Vector3(x + w, top),
                    bottomLeft = new Vector3(x, top - h), bottomRight = new Vector3(x + w, top - h),
                };
                if (ch == '\n') { line++; col = 0; } else col++;
            }
            var colors = new Color32[4 * parsed.Length];
            for (int i = 0; i < colors.Length; i++) colors[i] = c;
            info.meshInfo[0] = new TMP_MeshInfo { colors32 = colors };
            textInfo = info;
        }
    }
    public class TextMeshProUGUI : TMP_Text { }

    public static class TMP_TextUtilities
    {
        static Vector3 Local(TMP_Text text, Vector3 screenPos, Camera camera)
        {
            RectTransformUtility.ScreenPointToWorldPointInRectangle(text.rectTransform, screenPos, camera, out var world);
            return text.rectTransform.InverseTransformPoint(world);
        }
        /// <summary>The character whose box holds the screen point, else -1.</summary>
        public static int FindIntersectingCharacter(TMP_Text text, Vector3 position, Camera camera, bool visibleOnly)
        {
            var p = Local(text, position, camera);
            var info = text.textInfo;
            for (int i = 0; i < info.characterCount; i++)
            {
                var c = info.characterInfo[i];
                if (visibleOnly && !c.isVisible) continue;
                if (p.x >= c.bottomLeft.x && p.x < c.topRight.x && p.y >= c.bottomLeft.y && p.y < c.topRight.y) return i;
            }
            return -1;
        }
    }
}
