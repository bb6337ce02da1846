// Stand-in for the host: Unity's scene and player on the cabinet. It creates the objects the game finds by
// name (camera, SoundManager, loggerX, the four video layers and their anchors, the text and image prefabs)
// with their components, adds vplayer, and runs the stand-in engine's frame loop. Nothing else.
using TMPro;
using UnityEngine;
using UnityEngine.Video;

namespace TCMPlayer
{
    public static class Scene
    {
        static readonly string[] textPrefabs = {
            "appendText_DH_flat", "appendText_DH_outline_black", "appendText_DH_outline_red",
            "appendText_DB_flat", "appendText_DB_outline_black" };

        // the scene of the cabinet's player; returns the vplayer component
        public static vplayer Build()
        {
            Camera camera = new GameObject("Main Camera").AddComponent<Camera>();
            camera.transform.position = new Vector3(0, 0, -100);

            // SoundManager and the logger start before vplayer, as in the cabinet's scene
            new GameObject("SoundManager").AddComponent<SoundManager>();
            new GameObject("loggerX").AddComponent<logoutput>();

            foreach (string layer in new[] { "base_layer_A", "base_layer_B", "splash_layer_A", "splash_layer_B" })
            {
                new GameObject(layer).AddComponent<VideoPlayer>();
            }
            anchor("textBaseAnchor_A", "base_layer_A");
            anchor("textBaseAnchor_B", "base_layer_B");
            anchor("imageBaseAnchor_A", "base_layer_A");
            anchor("imageBaseAnchor_B", "base_layer_B");
            anchor("imageAnchor_A", "base_layer_A");
            anchor("imageAnchor_B", "base_layer_B");
            anchor("textSplashAnchor_A", "splash_layer_A");
            anchor("textSplashAnchor_B", "splash_layer_B");
            anchor("imageSplashAnchor_A", "splash_layer_A");
            anchor("imageSplashAnchor_B", "splash_layer_B");
            anchor("sliceAnchor", null).transform.position = new Vector3(0, 0, -60);
            anchor("baseAnchor", null);
            anchor("vidAnchor", null);

            foreach (string name in textPrefabs)
            {
                GameObject text = new GameObject(name);
                text.AddComponent<RectTransform>();
                TextMeshPro mesh = text.AddComponent<TextMeshPro>();
                text.AddComponent<appendTextX>().theText = mesh;
                Resources.Register("text_prefabs/" + name, text);
            }
            GameObject image = new GameObject("appendImage");
            image.AddComponent<SpriteRenderer>();
            image.AddComponent<appendImage>();
            Resources.Register("appendImage", image);
            GameObject fade = new GameObject("fadeImage");
            fade.AddComponent<SpriteRenderer>();
            fade.AddComponent<fadeImage>();
            Resources.Register("fadeImage", fade);

            vplayer player = new GameObject("vplayer").AddComponent<vplayer>();
            player.MainCamera = camera;
            return player;
        }

        static GameObject anchor(string name, string parent)
        {
            GameObject go = new GameObject(name);
            if (parent != null)
            {
                go.transform.SetParent(GameObject.Find(parent).transform, false);
            }
            return go;
        }
    }

    public static class Program
    {
        public static int Main(string[] args)
        {
            Scene.Build();
            EngineLoop.StartTerminalInput();
            EngineLoop.Run();
            return 0;
        }
    }
}
