// Stand-in for the Unity engine (UnityEngine): camera, textures, sprites, renderers, animator and
// immediate-mode GUI shapes used by the TCM game. Nothing is drawn. Not Unity's code.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>An orthographic camera (size 3.6 at 1280x720, centred at its position).</summary>
    public class Camera : Behaviour
    {
        internal static readonly List<Camera> all = new List<Camera>();
        internal int width = 1280, height = 720;

        /// <summary>Half the view height in world units (3.6 by default).</summary>
        public float orthographicSize { get; set; } = 3.6f;

        public Camera() { all.Add(this); }

        /// <summary>The first live, enabled camera on an active object, in creation order.</summary>
        public static Camera main
        {
            get
            {
                all.RemoveAll(c => c.destroyed);
                return all.Find(c => c.enabled && c.go != null && !c.go.isAsset && c.go.activeInHierarchy);
            }
        }

        public int pixelWidth => width;
        public int pixelHeight => height;

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float halfH = orthographicSize, halfW = halfH * width / height;
            var c = go != null ? transform.position : default;
            return new Vector3(c.x + (position.x - 0.5f) * 2 * halfW, c.y + (position.y - 0.5f) * 2 * halfH, c.z + position.z);
        }
    }

    public class Texture : Object
    {
        internal int w, h;
        public virtual int width => w;
        public virtual int height => h;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { w = width; h = height; }

        /// <summary>Takes width and height from PNG or JPEG data; false (texture unchanged) for anything else.</summary>
        public bool LoadImage(byte[] data)
        {
            if (!MediaInfo.ImageSize(data, out var iw, out var ih)) return false;
            w = iw; h = ih;
            return true;
        }

        public void SetPixel(int x, int y, Color color) { }
        public void SetPixels(Color[] colors) { }
        public void Apply() { }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
            => new Sprite { texture = texture, rect = rect, name = texture?.name ?? "" };
    }

    public class Material : Object
    {
        public Color color { get; set; } = Color.white;
    }

    public class Renderer : Component
    {
        Material mat = new Material();
        /// <summary>This renderer's own material (white).</summary>
        public Material material => mat;
        internal override void OnCloned() => mat = new Material { color = mat.color };
    }

    /// <summary>Prints "IMAGE &lt;object&gt;: &lt;sprite&gt;" when a new sprite is shown (frame-by-frame animation prints its first frame only).</summary>
    public class SpriteRenderer : Renderer
    {
        Sprite shown;
        long lastSetFrame = -10;

        public Color color { get; set; } = Color.white;

        public Sprite sprite
        {
            get => shown;
            set
            {
                var old = shown;
                shown = value;
                long frame = EngineLoop.FrameCount;
                bool animating = frame - lastSetFrame <= 1 && !(old is null);
                lastSetFrame = frame;
                if (value is null || ReferenceEquals(old, value) || animating) return;
                string what = value.name != "" ? value.name
                    : value.texture is null ? "(no texture)" : $"{value.texture.width}x{value.texture.height} image";
                EngineLoop.Print($"IMAGE {name}: {what}");
            }
        }
    }

    public class AnimationClip : Object
    {
        public float length { get; internal set; }
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; internal set; }
    }

    public class Animator : Behaviour
    {
        public float speed { get; set; } = 1f;
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) => new AnimatorClipInfo[0];
        public void Play(string stateName, int layer, float normalizedTime) { }
    }

    public class Collider2D : Behaviour { }

    public enum TextAnchor { UpperLeft = 0, MiddleCenter = 4 }

    public class GUIContent
    {
        internal readonly string text;
        public GUIContent(string text) { this.text = text ?? ""; }
    }

    public class GUIStyleState
    {
        public Color textColor;
        public Texture2D background;
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
        public int fontSize;
        public TextAnchor alignment;
        public bool wordWrap;

        /// <summary>Line count (with wrapping at about 0.55 em per character) times 1.2 em.</summary>
        public float CalcHeight(GUIContent content, float width)
        {
            float em = fontSize > 0 ? fontSize : 13;
            int perLine = wordWrap ? System.Math.Max(1, (int)(width / (em * 0.55f))) : int.MaxValue;
            int lines = 0;
            foreach (var line in content.text.Split('\n')) lines += 1 + (line.Length > 0 ? (line.Length - 1) / perLine : 0);
            return lines * em * 1.2f;
        }
    }

    /// <summary>Immediate-mode GUI: nothing is drawn.</summary>
    public static class GUI
    {
        public static void Label(Rect position, string text, GUIStyle style) { }
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) => scrollPosition;
        public static void EndScrollView() { }
        public static string TextArea(Rect position, string text, GUIStyle style) => text;
    }
}
