using System;
using System.Collections.Generic;
using System.Globalization;
using Detour;
using Photon.MmoDemo.Common;
using UnityEngine;

/// <summary>
/// Shared helpers: conversions between engine, navigation and wire types, object clean-up,
/// editor gizmos, small list and string helpers, and where content (bundles, definition tables,
/// the language file) is downloaded from.
/// </summary>
public static class Util
{
    /// <summary>
    /// Where bundles or definitions are downloaded from. ConnectionPanel picks one per server type
    /// and keeps the choice in PlayerPrefs.
    /// </summary>
    public enum ContentPathConfiguration
    {
        DefaultInternalOrLocal,
        ForceExternalDev,
        ForceQaCDN,
        ForceLiveCDN,
        FollowClientDebugConfiguration,
        ForceLocal,
    }

    /// <summary>
    /// The named points of a model an attachable effect can be placed on (see AttachPoints).
    /// </summary>
    public enum AttachPoint
    {
        Particle_ObjectOrigin,
        Particle_EnergySource,
        Particle_Osmosis,
        Particle_CastPoint,
        Particle_ContactPoint,
        Particle_ContactPoint2,
        Particle_ContactPoint3,
        Particle_DebuffOrigin,
    }

    /// <summary>
    /// Zero-based ranks ascending; negative ranks mean unranked and come after all ranked ones.
    /// </summary>
    public sealed class RankComparerAscending : IComparer<int>
    {
        public int Compare(int x, int y)
        {
            if (x < 0 || y < 0)
            {
                return (x < 0).CompareTo(y < 0);
            }
            return x.CompareTo(y);
        }
    }

    /// <summary>
    /// Numbers shown as text (with the current culture's digit grouping), largest first; text
    /// that is no number comes last.
    /// </summary>
    public sealed class StringAsIntComparerDescending : IComparer<string>
    {
        public int Compare(string x, string y)
        {
            return Parse(y).CompareTo(Parse(x));
        }

        private static long Parse(string s)
        {
            long value;
            return long.TryParse(s, NumberStyles.Integer | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out value) ? value : long.MinValue;
        }
    }

    /// <summary>
    /// The content served on this machine: the definition tables under Definitions/, the
    /// language files under Definitions/Localization/, bundles under Bundles/.
    /// </summary>
    private const string LocalContentRoot = "http://127.0.0.1:8080/";

    public const string LocalizationDebugKey = "LocalizationDebug";

    private const string BypassBundlesKey = "BypassBundles";

    static Util()
    {
        BundleContentHost = ContentPathConfiguration.DefaultInternalOrLocal;
        DefinitionContentHost = ContentPathConfiguration.DefaultInternalOrLocal;
    }

    public static ContentPathConfiguration BundleContentHost { get; set; }

    public static ContentPathConfiguration DefinitionContentHost { get; set; }

    /// <summary>
    /// Bundles and the bundle version table are built per platform.
    /// </summary>
    public static string BundlePlatformDirectory
    {
        get { return Application.platform == RuntimePlatform.IPhonePlayer ? "iOS/" : "Android/"; }
    }

    /// <summary>
    /// Ends with '/'; the bundle name and ".assetbundle" are appended.
    /// </summary>
    public static string BundleUrl
    {
        get { return ContentRoot(BundleContentHost) + "Bundles/" + BundlePlatformDirectory; }
    }

    /// <summary>
    /// Ends with '/'; a table file name (or Localization/&lt;language&gt;.bzip2) is appended.
    /// </summary>
    public static string BaseDefinitionContentUrl
    {
        get { return ContentRoot(DefinitionContentHost) + "Definitions/"; }
    }

    /// <summary>
    /// Editor only: load bundled assets straight from the project instead of downloading bundles.
    /// </summary>
    public static bool BypassesBundles
    {
        get { return PlayerPrefs.GetInt(BypassBundlesKey) == 1; }
    }

    /// <summary>
    /// The extra types the spell and item tables need to read their polymorphic effects.
    /// </summary>
    public static Type[] ActionEffectTypes
    {
        get { return ActionEffectHelper.TypeList; }
    }

    /// <summary>
    /// This client is a debug configuration, so following it means the local content.
    /// </summary>
    private static string ContentRoot(ContentPathConfiguration configuration)
    {
        switch (configuration)
        {
            case ContentPathConfiguration.ForceExternalDev:
                return "http://external-dev.example/content/";
            case ContentPathConfiguration.ForceQaCDN:
                return "https://qa-cdn.example/content/";
            case ContentPathConfiguration.ForceLiveCDN:
                return "https://live-cdn.example/content/";
            default:
                return LocalContentRoot;
        }
    }

    /// <summary>
    /// Without a version the file is always downloaded; with one it may come from the cache.
    /// </summary>
    public static WWW LoadFromCacheOrDownload(string url, int? version)
    {
        return version.HasValue ? WWW.LoadFromCacheOrDownload(url, version.Value) : new WWW(url);
    }

    #region Conversions

    public static Vector3 ToVector3(this float[] v)
    {
        return new Vector3(v[0], v[1], v[2]);
    }

    public static Vector3 ToVector3(this dtVector3 v)
    {
        return new Vector3(v.x, v.y, v.z);
    }

    public static Vector3 ToVector3(this SerializableVector3 v)
    {
        return new Vector3(v.X, v.Y, v.Z);
    }

    /// <summary>
    /// Rotations travel as W, X, Y, Z (the order of SerializableQuaternion's array).
    /// </summary>
    public static Quaternion ToQuaternion(this float[] q)
    {
        return new Quaternion(q[1], q[2], q[3], q[0]);
    }

    public static dtVector3 ToDtVector3(this Vector3 v)
    {
        return new dtVector3(v.x, v.y, v.z);
    }

    public static float[] ToFloatArray(this Vector3 v)
    {
        return new[] { v.x, v.y, v.z };
    }

    /// <summary>
    /// W, X, Y, Z, the order ToQuaternion and SerializableQuaternion read.
    /// </summary>
    public static float[] ToFloatArray(this Quaternion q)
    {
        return new[] { q.w, q.x, q.y, q.z };
    }

    public static float[] ToFloatArray(this dtVector3 v)
    {
        return new[] { v.x, v.y, v.z };
    }

    public static SerializableVector3 ToSerializableVector3(this Vector3 v)
    {
        return new SerializableVector3(v.x, v.y, v.z);
    }

    public static SerializableQuaternion ToSerializableQuaternion(this Quaternion q)
    {
        return new SerializableQuaternion { X = q.x, Y = q.y, Z = q.z, W = q.w };
    }

    public static Color ToColor(this SerializableColor c)
    {
        return new Color(c.R, c.G, c.B, c.A);
    }

    /// <summary>
    /// The colour with its alpha replaced.
    /// </summary>
    public static Color GetFadedColor(this Color color, float alpha)
    {
        return ColorUtil.GetFadedColor(color, alpha);
    }

    /// <summary>
    /// Hue in degrees (0 to 360), saturation, value and alpha from 0 to 1.
    /// </summary>
    public static Color HSVAtoRGBA(float hue, float saturation, float value, float alpha)
    {
        float h = Mathf.Repeat(hue, 360f) / 60f;
        float chroma = value * saturation;
        float x = chroma * (1f - Mathf.Abs(h % 2f - 1f));
        float m = value - chroma;
        float r, g, b;
        switch ((int)h)
        {
            case 0: r = chroma; g = x; b = 0f; break;
            case 1: r = x; g = chroma; b = 0f; break;
            case 2: r = 0f; g = chroma; b = x; break;
            case 3: r = 0f; g = x; b = chroma; break;
            case 4: r = x; g = 0f; b = chroma; break;
            default: r = chroma; g = 0f; b = x; break;
        }
        return new Color(r + m, g + m, b + m, alpha);
    }

    #endregion

    #region Objects

    public static void SetMainTextureOnPrimaryMaterial(this Renderer renderer, Texture texture)
    {
        renderer.material.mainTexture = texture;
    }

    /// <summary>
    /// Destroy in play, DestroyImmediate in the editor (where Destroy is not allowed).
    /// </summary>
    public static void SmartDestroy(UnityEngine.Object obj)
    {
        if (obj == null)
        {
            return;
        }
        if (Application.isPlaying)
        {
            UnityEngine.Object.Destroy(obj);
        }
        else
        {
            UnityEngine.Object.DestroyImmediate(obj);
        }
    }

    /// <summary>
    /// Detached first, so that a grid or table repositioned in the same frame no longer sees it.
    /// </summary>
    public static void DestroyandDetach(GameObject go)
    {
        go.transform.parent = null;
        UnityEngine.Object.Destroy(go);
    }

    public static void DestroyAndDetachAllChildren(GameObject parent)
    {
        Transform t = parent.transform;
        for (int i = t.childCount - 1; i >= 0; i--)
        {
            DestroyandDetach(t.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Destroys the object; its particle systems are first detached and stop emitting, so the
    /// particles already out fade on their own before those objects go too.
    /// </summary>
    public static void DestroyAndDetachParticleEmittersRecursively(Transform transform)
    {
        foreach (ParticleSystem particles in transform.GetComponentsInChildren<ParticleSystem>(true))
        {
            if (particles.transform == transform)
            {
                continue;
            }
            particles.enableEmission = false;
            particles.transform.parent = null;
            UnityEngine.Object.Destroy(particles.gameObject, particles.IsAlive(true) ? ParticleFadeSeconds : 0f);
        }
        UnityEngine.Object.Destroy(transform.gameObject);
    }

    private const float ParticleFadeSeconds = 5f;

    /// <summary>
    /// Puts an existing object under the parent at its origin, on the parent's layer (as
    /// NGUITools.AddChild does for new ones).
    /// </summary>
    public static void AddExistingChild(GameObject parent, GameObject child)
    {
        Transform t = child.transform;
        t.parent = parent.transform;
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;
        child.layer = parent.layer;
    }

    public static void SetActiveRecursively(GameObject go, bool active)
    {
        go.SetActive(active);
        foreach (Transform child in go.transform)
        {
            SetActiveRecursively(child.gameObject, active);
        }
    }

    /// <summary>
    /// Depth first through all descendants; the first whose name equals the given one, else null.
    /// </summary>
    public static Transform FindFirstChildTransformMatching(Transform parent, string name)
    {
        foreach (Transform child in parent)
        {
            if (child.name == name)
            {
                return child;
            }
            Transform found = FindFirstChildTransformMatching(child, name);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    #endregion

    #region Gizmos

    /// <summary>
    /// A line with an arrow head at the target. No color keeps the current gizmo colour; an arrow
    /// that is not highlighted is drawn half transparent.
    /// </summary>
    public static void DrawGizmoArrow(Vector3 from, Vector3 to, Color? color = null, float arrowHeadLength = 0.5f, float arrowHeadWidth = 0.5f, bool isHighlighted = false)
    {
        Color previous = Gizmos.color;
        Color c = color ?? previous;
        Gizmos.color = isHighlighted ? c : c.GetFadedColor(c.a * 0.5f);
        Gizmos.DrawLine(from, to);
        Vector3 direction = (to - from).normalized;
        if (direction != Vector3.zero)
        {
            Vector3 side = Vector3.Cross(direction, Vector3.up);
            side = side == Vector3.zero ? Vector3.right : side.normalized;
            Vector3 back = to - direction * arrowHeadLength;
            Gizmos.DrawLine(to, back + side * arrowHeadWidth * 0.5f);
            Gizmos.DrawLine(to, back - side * arrowHeadWidth * 0.5f);
        }
        Gizmos.color = previous;
    }

    /// <summary>
    /// Arrows from the source to each target that is set.
    /// </summary>
    public static void DrawTargetLinks(IEnumerable<PlaceableEntity> targets, GameObject source, Color color, bool isSelected)
    {
        if (targets == null)
        {
            return;
        }
        foreach (PlaceableEntity target in targets)
        {
            if (target != null)
            {
                DrawGizmoArrow(source.transform.position, target.transform.position, color, 0.5f, 0.5f, isSelected);
            }
        }
    }

    #endregion

    #region Game data

    /// <summary>
    /// The player-facing name; empty for no definition.
    /// </summary>
    public static string GetLocalizedName(ILocalizedDefinition definition)
    {
        return definition == null ? string.Empty : PriroRex.String(definition.DisplayName);
    }

    public static string GetSpriteNameForItemDef(InventoryItemDefinition itemDef)
    {
        return GameController.Instance.UIManager.IconFactory.GetSpriteNameForIconId(itemDef.storeIconGUID);
    }

    /// <summary>
    /// The same summon times per crystal quality as the server uses.
    /// </summary>
    public static int GetCrystalSummonTimeMinutes(InventoryItemDefinition crystalDef)
    {
        switch (crystalDef.Quality)
        {
            case CrystalSummonQuality.Tutorial:
                return 0;
            case CrystalSummonQuality.Shiny:
                return 480;
            case CrystalSummonQuality.Normal:
                return 240;
            default:
                return 60;
        }
    }

    /// <summary>
    /// Summon time one premium currency unit buys off a crystal of the quality (the server's speed-up
    /// seconds from the RPG stats).
    /// </summary>
    public static int GetSecondsPerRubyCostForCrystalQuality(CrystalSummonQuality quality)
    {
        StaticRPGStats stats = RpgStatController.Instance.Stats;
        switch (quality)
        {
            case CrystalSummonQuality.Shiny:
                return stats.ShinySpeedupSeconds;
            case CrystalSummonQuality.Normal:
                return stats.NormalSpeedupSeconds;
            default:
                return stats.DullSpeedupSeconds;
        }
    }

    public static string GetDifficultyLocString(EventDifficulty difficulty)
    {
        return "UI_DIFFICULTY_" + difficulty.ToString().ToUpperInvariant();
    }

    /// <summary>
    /// The sound context of the same name as the emote; Hello for an emote without one.
    /// </summary>
    public static AudioContext GetEmoteAudioContext(EmoteAnimation emote)
    {
        AudioContext context;
        return Enum.TryParse(emote.ToString(), out context) ? context : AudioContext.Hello;
    }

    /// <summary>
    /// The value for the key, or default when there is none.
    /// </summary>
    public static TValue GetValueOrDefault<TKey, TValue>(IDictionary<TKey, TValue> dictionary, TKey key)
    {
        TValue value;
        return dictionary != null && dictionary.TryGetValue(key, out value) ? value : default(TValue);
    }

    /// <summary>
    /// A parameter of a server message by its byte code, or null.
    /// </summary>
    public static object GetValueOrDefault(IDictionary<byte, object> parameters, byte key)
    {
        return GetValueOrDefault<byte, object>(parameters, key);
    }

    #endregion

    #region Lists, strings and numbers

    public static bool IsValidIndex<T>(this IList<T> list, int index)
    {
        return list != null && index >= 0 && index < list.Count;
    }

    /// <summary>
    /// default(T) for an empty or missing list.
    /// </summary>
    public static T RandomElement<T>(IList<T> list)
    {
        if (list == null || list.Count == 0)
        {
            return default(T);
        }
        return list[UnityEngine.Random.Range(0, list.Count)];
    }

    public static void Shuffle<T>(IList<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            T swap = list[i];
            list[i] = list[j];
            list[j] = swap;
        }
    }

    public static bool Contains(string source, string value, StringComparison comparison)
    {
        return source != null && value != null && source.IndexOf(value, comparison) >= 0;
    }

    /// <summary>
    /// Appends the entry to a comma separated list.
    /// </summary>
    public static void AddToStringList(ref string list, string entry)
    {
        list = string.IsNullOrEmpty(list) ? entry : list + ", " + entry;
    }

    /// <summary>
    /// Appends the entry on a new line; an empty entry adds an empty line.
    /// </summary>
    public static void AddToStringListNewLine(ref string list, string entry)
    {
        list = string.IsNullOrEmpty(list) ? entry : list + "\n" + entry;
    }

    /// <summary>
    /// A green up arrow when the value rose, a red down arrow when it fell, nothing when equal
    /// (NGUI colour tags).
    /// </summary>
    public static string GenerateUpDownArrow(float oldValue, float newValue)
    {
        if (newValue > oldValue)
        {
            return "[00ff00]▲[-]";
        }
        if (newValue < oldValue)
        {
            return "[ff0000]▼[-]";
        }
        return string.Empty;
    }

    /// <summary>
    /// Rounds down to a multiple of the bucket size, so analytics get a few distinct values.
    /// </summary>
    public static int BucketValue(float value, int bucketSize = 5)
    {
        return Mathf.FloorToInt(value / bucketSize) * bucketSize;
    }

    /// <summary>
    /// Elapsed time as its largest unit, e.g. "5 minutes".
    /// </summary>
    public static string PrettyPrint(TimeSpan elapsed)
    {
        return PriroRex.TimeSpanMaxValue(elapsed);
    }

    public static bool IsWithinRangeSquared(Vector3 a, Vector3 b, float rangeSquared)
    {
        return (a - b).sqrMagnitude <= rangeSquared;
    }

    #endregion

    #region Device

    public static bool IsConnected()
    {
        return Application.internetReachability != NetworkReachability.NotReachable;
    }

    public static bool IsMobilePlatform()
    {
        return Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer;
    }

    public static bool IsLargeScreenDevice()
    {
        return SystemInfo.deviceModel.StartsWith("iPad", StringComparison.Ordinal);
    }

    /// <summary>
    /// Low resolution composited textures on small screens.
    /// </summary>
    public static bool UseLowResolution()
    {
        return Mathf.Max(Screen.width, Screen.height) < 1024;
    }

    /// <summary>
    /// Screen pixels per NGUI unit: the screen height over the UI root panel's height.
    /// </summary>
    public static float NGUIToScreenPixelRatio()
    {
        UIRoot root = UnityEngine.Object.FindObjectOfType(typeof(UIRoot)) as UIRoot;
        UIPanel panel = root != null ? root.GetComponent<UIPanel>() : null;
        return panel != null && panel.height > 0f ? Screen.height / panel.height : 1f;
    }

    /// <summary>
    /// The owner's name from a device named like "Anna's phone"; empty when there is none.
    /// </summary>
    public static string FindNameInDeviceName()
    {
        string deviceName = SystemInfo.deviceName;
        int end = deviceName.IndexOf("'s ", StringComparison.Ordinal);
        return end > 0 ? deviceName.Substring(0, end) : string.Empty;
    }

    #endregion
}
