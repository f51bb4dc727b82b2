// Stand-in for the types of Unity's PostProcessing package that the game uses but does not hold:
// a profile of models whose settings read back; nothing is rendered.
using System;

namespace UnityEngine
{
    [Flags] public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }
    public partial class Object { public HideFlags hideFlags { get; set; } }
}

namespace UnityEngine.PostProcessing
{
    [Serializable]
    public abstract class PostProcessingModel
    {
        [SerializeField] bool m_Enabled;
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
    }

    [Serializable]
    public class AntialiasingModel : PostProcessingModel
    {
        public enum FxaaPreset { ExtremePerformance, Performance, Default, Quality, ExtremeQuality }
        [Serializable] public struct FxaaSettings { public FxaaPreset preset; }
        [Serializable] public struct Settings { public FxaaSettings fxaaSettings; }
        [SerializeField] Settings m_Settings;
        public Settings settings { get { return m_Settings; } set { m_Settings = value; } }
    }

    [Serializable]
    public class AmbientOcclusionModel : PostProcessingModel { }

    public class PostProcessingProfile : ScriptableObject
    {
        public AntialiasingModel antialiasing = new AntialiasingModel();
        public AmbientOcclusionModel ambientOcclusion = new AmbientOcclusionModel();
    }

    public class PostProcessingBehaviour : MonoBehaviour
    {
        public PostProcessingProfile profile;
    }

    public static class GraphicsUtils
    {
        /// <summary>
        /// This always destroys immediately, whereas the package's helper uses Object.Destroy while
        /// the game is playing.
        /// </summary>
        public static void Destroy(Object obj) { Object.DestroyImmediate(obj); }
    }
}
