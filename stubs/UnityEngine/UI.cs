// Stand-in for Unity's UnityEngine.Events, UnityEngine.EventSystems, UnityEngine.UI,
// UnityEngine.SceneManagement, UnityEngine.Video and UnityEngine.Rendering: UI components hold
// their values and call their listeners; scenes load at the end of the frame.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    /// <summary>
    /// Imitates Unity's event, UI, scene and video types. Each event calls its listeners from a
    /// copy of the list, so a listener may add or remove listeners while it runs. Changing the
    /// selection sends OnDeselect to the old object's handlers, then OnSelect to the new one's.
    /// LoadSceneAsync only records the scene; a later Load destroys the root objects outside
    /// DontDestroyOnLoad, gives the new scene the next handle and raises sceneLoaded.
    /// </summary>
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] protected List<Delegate> listeners = new List<Delegate>();
        public void RemoveAllListeners() { listeners.Clear(); }
        protected void Call(params object[] args)
        {
            foreach (var l in listeners.ToArray()) l.DynamicInvoke(args);
        }
    }
    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveListener(UnityAction call) { listeners.Remove(call); }
        public void Invoke() { foreach (UnityAction l in listeners.ToArray()) l(); }
    }
    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { listeners.Remove(call); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> l in listeners.ToArray()) l(arg0); }
    }
    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { listeners.Add(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { listeners.Remove(call); }
        public void Invoke(T0 arg0, T1 arg1) { foreach (UnityAction<T0, T1> l in listeners.ToArray()) l(arg0, arg1); }
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }
    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
    }
    public struct RaycastResult { public GameObject gameObject; }
    public interface IEventSystemHandler { }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }

    public abstract class UIBehaviour : MonoBehaviour { }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }
        [NonSerialized] GameObject selected;
        public GameObject currentSelectedGameObject { get { return selected; } }
        void OnEnable() { if (current == null) current = this; }
        void OnDisable() { if (current == this) current = null; }
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer) { SetSelectedGameObject(selected); }
        public void SetSelectedGameObject(GameObject selected)
        {
            if (this.selected == selected) return;
            var data = new BaseEventData(this);
            if (this.selected) foreach (var h in this.selected.GetComponents<IDeselectHandler>()) h.OnDeselect(data);
            this.selected = selected;
            if (selected) foreach (var h in selected.GetComponents<ISelectHandler>()) h.OnSelect(data);
        }
        /// <summary>
        /// Always false in this stub, unlike Unity, which answers from a UI raycast at the pointer.
        /// </summary>
        public bool IsPointerOverGameObject() { return false; }
        public bool IsPointerOverGameObject(int pointerId) { return false; }
        /// <summary>
        /// Only empties the list here, where Unity fills it with the hits of every raycaster.
        /// </summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults) { raycastResults.Clear(); }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public Material material;
        public bool raycastTarget = true;
        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }
    public abstract class MaskableGraphic : Graphic { }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public class Text : MaskableGraphic
    {
        public string text = "";
        public int fontSize = 14;
        public TextAnchor alignment;
    }
    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public Sprite sprite;
        public Type type;
    }
    public class RawImage : MaskableGraphic { public Texture texture; public Rect uvRect = new Rect(0, 0, 1, 1); }
    public struct Navigation
    {
        public enum Mode { None = 0, Horizontal = 1, Vertical = 2, Automatic = 3, Explicit = 4 }
        public Mode mode { get; set; }
        public Selectable selectOnLeft { get; set; }
        public Selectable selectOnRight { get; set; }
    }
    public class Selectable : UIBehaviour, ISelectHandler, IDeselectHandler
    {
        public Navigation navigation;
        public bool interactable = true;
        public virtual void Select() { if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject); }
        public virtual void OnSelect(BaseEventData eventData) { }
        public virtual void OnDeselect(BaseEventData eventData) { }
        public bool IsInteractable() { return interactable && isActiveAndEnabled; }
    }
    public class Button : Selectable, ISubmitHandler, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        public virtual void OnSubmit(BaseEventData eventData) { if (IsInteractable()) onClick.Invoke(); }
        public virtual void OnPointerClick(PointerEventData eventData) { if (IsInteractable()) onClick.Invoke(); }
    }
    /// <summary>
    /// Empty in this stub, while Unity's Toggle has isOn and onValueChanged.
    /// </summary>
    public class Toggle : Selectable
    {
    }
    public class InputField : Selectable
    {
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        public SubmitEvent onEndEdit = new SubmitEvent();
        [SerializeField] string m_Text = "";
        /// <summary>
        /// Only stores the text here; Unity's InputField also updates its label and raises
        /// onValueChanged.
        /// </summary>
        public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }
    public class ScrollRect : UIBehaviour
    {
        public float scrollSensitivity = 1f;
    }
}

namespace UnityEngine
{
    public sealed class CanvasGroup : Component { public float alpha = 1f; public bool interactable = true, blocksRaycasts = true; }
    public sealed class CanvasRenderer : Component { public float alpha = 1f; public void SetAlpha(float alpha) { this.alpha = alpha; } public float GetAlpha() { return alpha; } }
    public sealed class Canvas : Behaviour { public float scaleFactor = 1f; }

    public class AsyncOperation : YieldInstruction
    {
        internal string scene;
        internal bool loaded;
        public bool allowSceneActivation { get; set; } = true;
        public bool isDone { get { return loaded; } }
        public float progress { get { return loaded ? 1f : 0.9f; } }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }
    public struct Scene
    {
        internal static readonly Scene dontDestroyOnLoad = new Scene { name = "DontDestroyOnLoad", handle = -1 };
        internal static int handles;
        public string name { get; internal set; }
        public int handle { get; internal set; }
        public bool IsValid() { return name != null; }
        public GameObject[] GetRootGameObjects()
        {
            int h = handle;
            return GameObject.all.Where(g => g.scene.handle == h && g.transform.parent == null).ToArray();
        }
        public static bool operator ==(Scene a, Scene b) { return a.handle == b.handle; }
        public static bool operator !=(Scene a, Scene b) { return a.handle != b.handle; }
        public override bool Equals(object o) { return o is Scene && this == (Scene)o; }
        public override int GetHashCode() { return handle; }
    }

    public static class SceneManager
    {
        static Scene active = new Scene { name = "", handle = 0 };
        static AsyncOperation pending;
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static Scene GetActiveScene() { return active; }
        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { LoadSceneAsync(sceneName, mode); }
        /// <summary>
        /// The build index becomes a scene name here, where Unity loads the scene at that index of
        /// the build settings.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex) { LoadScene(sceneBuildIndex.ToString()); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            pending = new AsyncOperation { scene = sceneName };
            PlayerLoop.pendingScene = sceneName;
            return pending;
        }

        internal static void Load()
        {
            if (!pending.allowSceneActivation) return;
            var op = pending;
            pending = null;
            PlayerLoop.pendingScene = null;
            // The mode is ignored: every load removes the other scenes' root objects and reports
            // Single, where Unity's Additive keeps the open scenes.
            foreach (var go in GameObject.all.ToArray())
                if (go.transform.parent == null && go.scene != Scene.dontDestroyOnLoad) PlayerLoop.DestroyNow(go);
            active = new Scene { name = op.scene, handle = ++Scene.handles };
            PlayerLoop.levelLoadTime = Time.scaled;
            op.loaded = true;
            if (sceneLoaded != null) sceneLoaded(active, LoadSceneMode.Single);
        }
    }
}

namespace UnityEngine.Video
{
    public sealed class VideoClip : Object { public double length; }
    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public delegate void ErrorEventHandler(VideoPlayer source, string message);
        public event EventHandler loopPointReached;
        public event ErrorEventHandler errorReceived;
        public VideoClip clip;
        public bool playOnAwake = true, isLooping;
        [NonSerialized] float startedAt = -1f;
        [NonSerialized] bool reported;
        public bool isPlaying { get { return startedAt >= 0; } }
        public void Play() { startedAt = Time.time; reported = false; }
        public void Stop() { startedAt = -1f; }
        void Start() { if (playOnAwake) Play(); }
        void Update()
        {
            if (startedAt < 0 || reported) return;
            if (clip == null) { reported = true; startedAt = -1f; if (errorReceived != null) errorReceived(this, "No clip"); return; }
            if (Time.time - startedAt >= clip.length)
            {
                if (!isLooping) { reported = true; startedAt = -1f; }
                else startedAt = Time.time;
                if (loopPointReached != null) loopPointReached(this);
            }
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}
