// Stand-in for TextMesh Pro (namespace TMPro) as used by the TCM game. Nothing is drawn. Not TextMesh Pro's code.
using UnityEngine;

namespace TMPro
{
    public enum TextAlignmentOptions { Left = 513, Center = 514, Right = 516 }

    public class TMP_FontAsset : Object { }

    /// <summary>Prints "TEXT  &lt;object&gt;: "&lt;text&gt;"" for each text set.</summary>
    public class TMP_Text : Behaviour
    {
        string content = "";

        public string text
        {
            get => content;
            set
            {
                value ??= "";
                content = value;
                EngineLoop.Print($"TEXT  {name}: \"{value.Replace("\r", "").Replace("\n", "\\n")}\"");
            }
        }

        public void SetText(string sourceText) => text = sourceText;
        public void SetText(string sourceText, bool syncTextInputBox) => text = sourceText;

        public Color color { get; set; } = Color.white;
        public float fontSize { get; set; } = 36f;
        public float lineSpacing { get; set; }
        public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.Left;
        public TMP_FontAsset font { get; set; }

        /// <summary>Local bounds estimated from the text: 0.6 em per character, 1.2 em per line (1 em = fontSize / 10 units).</summary>
        public Bounds bounds
        {
            get
            {
                int longest = 0, lines = 0;
                foreach (var line in content.Split('\n')) { lines++; if (line.Length > longest) longest = line.Length; }
                float em = fontSize / 10f;
                return new Bounds(new Vector3(0, 0, 0), new Vector3(longest * 0.6f * em, lines * 1.2f * em, 0));
            }
        }
    }

    public class TextMeshPro : TMP_Text { }
}
