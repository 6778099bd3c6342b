// Stand-in for the Unity engine (UnityEngine): lights, render and quality settings, Graphics, SystemInfo and Gizmos
// as plain holders of their values (nothing is drawn).
using System;

namespace UnityEngine
{
    public class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
    }

    public static class RenderSettings
    {
        public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
        public static bool fog { get; set; }
    }

    public static class QualitySettings
    {
        private static int level;

        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
            level = index;
        }
    }

    public static class Graphics
    {
        /// <summary>Copies a render target through a material in Unity; nothing is drawn here.</summary>
        public static void Blit(RenderTexture source, RenderTexture dest, Material mat)
        {
        }
    }

    /// <summary>A machine without a graphics device: no image effects; render textures are plain holders of any format.</summary>
    public static class SystemInfo
    {
        public static string deviceModel
        {
            get { return "Headless"; }
        }

        /// <summary>The name the owner gave the device: here the machine's name.</summary>
        public static string deviceName { get; } = Environment.MachineName;

        public static bool supportsImageEffects
        {
            get { return false; }
        }

        public static bool SupportsRenderTextureFormat(RenderTextureFormat format)
        {
            return true;
        }
    }

    /// <summary>Editor drawing helpers: the draw calls do nothing; color and matrix hold their values.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }

        public static void DrawSphere(Vector3 center, float radius)
        {
        }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }

        public static void DrawCube(Vector3 center, Vector3 size)
        {
        }

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }
    }
}
