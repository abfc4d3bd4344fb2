// Stand-in for the Unity engine: sprites, renderers, gradients, curves and UI images. Nothing is drawn;
// the example prints what would be on screen.
using System;

namespace UnityEngine
{
    public class Texture2D : Object
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        public int width { get; }
        public int height { get; }
    }

    /// <summary>A blank placeholder with a name and a size.</summary>
    public class Sprite : Object
    {
        public Sprite(string name, int width, int height)
        {
            this.name = name;
            texture = new Texture2D(width, height);
            rect = new Rect(width, height);
        }

        public Texture2D texture { get; }
        public Rect rect { get; }
    }

    public class SpriteRenderer : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public Sprite sprite { get; set; }
    }

    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color color, float time) { this.color = color; this.time = time; }
    }

    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    public class Gradient
    {
        public GradientColorKey[] colorKeys { get; set; } = Array.Empty<GradientColorKey>();
        public GradientAlphaKey[] alphaKeys { get; set; } = Array.Empty<GradientAlphaKey>();
    }

    public class TrailRenderer : Behaviour
    {
        public Gradient colorGradient { get; set; } = new Gradient();
    }

    /// <summary>A straight line between two keys, held flat outside them.</summary>
    public class AnimationCurve
    {
        private float timeStart, valueStart, timeEnd, valueEnd;

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
            new AnimationCurve { timeStart = timeStart, valueStart = valueStart, timeEnd = timeEnd, valueEnd = valueEnd };

        public float Evaluate(float time)
        {
            float t = Math.Clamp((time - timeStart) / (timeEnd - timeStart), 0f, 1f);
            return valueStart + (valueEnd - valueStart) * t;
        }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1;
    }

    public class PhysicsMaterial2D : Object { }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public RectTransform rectTransform => (RectTransform)transform;

        internal override void OnAdded() => gameObject.UseRectTransform();
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
    }

    public static class SceneManager
    {
        /// <summary>The scene replaces the current one at the end of the frame.</summary>
        public static void LoadScene(string sceneName)
        {
            if (!Host.Scenes.ContainsKey(sceneName)) throw new ArgumentException("Scene '" + sceneName + "' is not in the build.");
            Host.sceneToLoad = sceneName;
        }

        public static Scene GetActiveScene() =>
            new Scene { buildIndex = new System.Collections.Generic.List<string>(Host.Scenes.Keys).IndexOf(Host.activeScene) };
    }
}
