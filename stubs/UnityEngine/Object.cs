// Stand-in for the Unity engine (assembly UnityEngine): the object model. Objects (a destroyed one equals null), game
// objects with their components, the transform hierarchy, behaviours, coroutines and the attributes the scripts carry.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
    public class Object {
        internal bool destroyed;
        private string objectName;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        public static bool operator ==(Object a, Object b) {
            bool aNull = (object)a == null || a.destroyed, bNull = (object)b == null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) {
            return !(a == b);
        }

        public override bool Equals(object other) {
            return other is Object o ? this == o : other == null && destroyed;
        }

        public override int GetHashCode() {
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        }

        public override string ToString() {
            return name;
        }

        /// <summary>Destroys the object (a game object with its children) at the end of the frame.</summary>
        public static void Destroy(Object obj) {
            Engine.QueueDestroy(obj);
        }

        /// <summary>
        /// Does nothing in this stub, unlike Unity, which keeps the target alive when a new scene
        /// loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) {
        }

        public static T FindObjectOfType<T>() where T : Object {
            T[] all = FindObjectsOfType<T>();
            return all.Length > 0 ? all[0] : null;
        }

        /// <summary>Every component of the type on an active game object; prefabs and inactive objects are skipped.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object {
            var found = new List<T>();
            foreach (GameObject go in Engine.objects) {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components) if (c is T t) found.Add(t);
            }
            return found.ToArray();
        }

        public static GameObject Instantiate(GameObject original, Transform parent, bool instantiateInWorldSpace) {
            var map = new Dictionary<Object, Object>();
            GameObject clone = CloneTree(original, map);
            clone.name = original.name + "(Clone)";
            clone.transform.localPosition = original.transform.position;
            clone.transform.localRotation = original.transform.rotation;
            foreach (Object copy in map.Values) if (copy is Component c) RemapFields(c, map);
            clone.transform.SetParent(parent, instantiateInWorldSpace);
            Engine.ActivationChanged(clone, false);
            return clone;
        }

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent) {
            GameObject clone = Instantiate(original, parent, false);
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            return clone;
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map) {
            var go = new GameObject(source.name, null) { activeSelfField = source.activeSelf, layer = source.layer };
            map[source] = go;
            foreach (Component c in source.components) {
                // A new component, its field initializers run, with the engine's state and the serialized fields
                // (public or [SerializeField], not [NonSerialized]) of the original, as the engine clones.
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                for (Type type = c.GetType(); type != typeof(object); type = type.BaseType) {
                    foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                        // Field values are copied as they are, so a serialized field holding an
                        // instance of a plain class is shared by the original and the clone here,
                        // whereas Unity gives the clone its own deep copy of such serialized data.
                        if (type.Assembly == typeof(Object).Assembly || (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute))) f.SetValue(copy, f.GetValue(c));
                    }
                }
                copy.go = go;
                copy.stage = 0;
                if (copy is Transform t) {
                    t.children = new List<Transform>();
                    t.parentField = null;
                }
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.children) {
                GameObject childClone = CloneTree(child.gameObject, map);
                childClone.transform.parentField = go.transform;
                go.transform.children.Add(childClone.transform);
            }
            return go;
        }

        /// <summary>Points the clone's own fields at the cloned objects, and copies its lists, as the engine does.</summary>
        private static void RemapFields(Component c, Dictionary<Object, Object> map) {
            for (Type type = c.GetType(); type.Assembly != typeof(Object).Assembly; type = type.BaseType) {
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    object value = f.GetValue(c);
                    if (value is IList list && (value is Array || value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))) {
                        IList copy = value is Array a ? (IList)a.Clone() : (IList)Activator.CreateInstance(value.GetType(), list);
                        for (int i = 0; i < copy.Count; i++) copy[i] = Remap(copy[i], map);
                        f.SetValue(c, copy);
                    }
                    else if (value is Object) {
                        f.SetValue(c, Remap(value, map));
                    }
                }
            }
        }

        private static object Remap(object value, Dictionary<Object, Object> map) {
            return value is Object o && map.TryGetValue(o, out Object clone) ? clone : value;
        }
    }

    public sealed class GameObject : Object {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfField = true;
        internal bool isAsset;

        public GameObject(string name) : this(name, new Transform()) {
        }

        internal GameObject(string name, Transform transform) {
            this.name = name;
            if (transform != null) {
                transform.go = this;
                components.Add(transform);
            }
            Engine.objects.Add(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public int layer { get; set; }
        public bool activeSelf { get { return activeSelfField; } }

        public bool activeInHierarchy {
            get { return activeSelfField && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>Activating wakes the object's behaviours at once; deactivating disables them.</summary>
        public void SetActive(bool value) {
            if (value == activeSelfField) return;
            bool wasActive = activeInHierarchy;
            activeSelfField = value;
            Engine.ActivationChanged(this, wasActive);
        }

        /// <summary>The new component wakes with the next frame, so a host can fill its fields first.</summary>
        public T AddComponent<T>() where T : Component {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType) {
            var c = (Component)Activator.CreateInstance(componentType, true);
            c.go = this;
            if (c is Transform t) {
                Transform old = transform;
                t.localPosition = old.localPosition;
                t.localRotation = old.localRotation;
                t.localScale = old.localScale;
                t.children = old.children;
                foreach (Transform child in t.children) child.parentField = t;
                t.parentField = old.parentField;
                if (old.parentField != null) old.parentField.children[old.parentField.children.IndexOf(old)] = t;
                components[0] = t;
                return t;
            }
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type) {
            foreach (Component c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }

        public T[] GetComponents<T>() {
            var found = new List<T>();
            foreach (Component c in components) if (c is T t && !c.destroyed) found.Add(t);
            return found.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false) {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        /// <summary>Depth first, this object first; inactive objects only when asked for.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
            var found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> found) {
            if (!includeInactive && !go.activeInHierarchy) return;
            found.AddRange(go.GetComponents<T>());
            foreach (Transform child in go.transform.children) Collect(child.gameObject, includeInactive, found);
        }
    }

    public class Component : Object {
        internal GameObject go;
        /// <summary>0 before Awake, 1 awake, 2 started.</summary>
        internal int stage;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }
        public override string name { get { return go.name; } set { go.name = value; } }

        public T GetComponent<T>() {
            return go.GetComponent<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false) {
            return go.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
            return go.GetComponentsInChildren<T>(includeInactive);
        }
    }

    public class Behaviour : Component {
        private bool enabledField = true;

        public bool enabled {
            get { return enabledField; }
            set {
                if (value == enabledField) return;
                enabledField = value;
                if (stage > 0 && go.activeInHierarchy) Engine.Send(this, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour {
        /// <summary>Runs the routine up to its first yield now, then on with the frames.</summary>
        public Coroutine StartCoroutine(IEnumerator routine) {
            var coroutine = new Coroutine(this, routine);
            Engine.coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine) {
            if (routine != null) routine.done = true;
        }
    }

    public sealed class WaitForSeconds {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) {
            this.seconds = seconds;
        }
    }

    /// <summary>A running routine: it waits a frame on null, game time on WaitForSeconds, and for a routine it yields.</summary>
    public sealed class Coroutine {
        internal readonly MonoBehaviour owner;
        internal readonly int startFrame = Time.frameCount;
        private readonly IEnumerator routine;
        private object wait;
        private float resumeAt;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) {
            this.owner = owner;
            this.routine = routine;
        }

        internal void Step() {
            if (done || wait is Coroutine inner && !inner.done || wait is WaitForSeconds && Time.time < resumeAt) return;
            bool more;
            try {
                more = routine.MoveNext();
            }
            catch (Exception e) {
                Application.Report(e, LogType.Exception);
                more = false;
            }
            if (!more) {
                done = true;
                return;
            }
            wait = routine.Current is IEnumerator nested ? owner.StartCoroutine(nested) : routine.Current;
            if (wait is WaitForSeconds w) resumeAt = Time.time + w.seconds;
        }
    }

    public class Transform : Component, IEnumerable {
        internal Transform parentField;
        internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; } = Vector3.zero;
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;
        public Transform parent { get { return parentField; } set { SetParent(value); } }
        public int childCount { get { return children.Count; } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 up { get { return rotation * Vector3.up; } }

        public Vector3 position {
            get { return parentField == null ? localPosition : parentField.TransformPoint(localPosition); }
            set { localPosition = parentField == null ? value : parentField.InverseTransformPoint(value); }
        }

        public Quaternion rotation {
            get { return parentField == null ? localRotation : parentField.rotation * localRotation; }
            set { localRotation = parentField == null ? value : Quaternion.Inverse(parentField.rotation) * value; }
        }

        /// <summary>
        /// Multiplies the scales along the chain and ignores rotation, whereas Unity's lossyScale
        /// also reflects how a turned parent skews the child's axes.
        /// </summary>
        public Vector3 lossyScale {
            get { return parentField == null ? localScale : Vector3.Scale(parentField.lossyScale, localScale); }
        }

        public Transform GetChild(int index) {
            return children[index];
        }

        public void SetParent(Transform p) {
            SetParent(p, true);
        }

        public void SetParent(Transform p, bool worldPositionStays) {
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            bool wasActive = go.activeInHierarchy;
            if (parentField != null) parentField.children.Remove(this);
            parentField = p;
            if (p != null) p.children.Add(this);
            if (worldPositionStays) {
                position = pos;
                rotation = rot;
                localScale = p == null ? scale : Vector3.Scale(scale, Vector3.Inverse(p.lossyScale));
            }
            Engine.ActivationChanged(go, wasActive);
        }

        public Vector3 TransformPoint(Vector3 point) {
            Vector3 local = localPosition + localRotation * Vector3.Scale(localScale, point);
            return parentField == null ? local : parentField.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 point) {
            Vector3 local = parentField == null ? point : parentField.InverseTransformPoint(point);
            return Vector3.Scale(Quaternion.Inverse(localRotation) * (local - localPosition), Vector3.Inverse(localScale));
        }

        public IEnumerator GetEnumerator() {
            return new List<Transform>(children).GetEnumerator();
        }
    }

    public class RectTransform : Transform {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute {
        public TooltipAttribute(string tooltip) {
        }
    }

    /// <summary>
    /// The attribute has no effect in this stub: nothing adds the named component, while Unity adds
    /// it when the script is added to a game object.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute {
        public RequireComponent(Type requiredComponent) {
        }
    }

    public enum RuntimeInitializeLoadType { BeforeSceneLoad = 1 }

    /// <summary>The engine calls the static method so marked before the first frame.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute {
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType) {
        }
    }
}

namespace UnityEngine.Serialization {
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : System.Attribute {
        public FormerlySerializedAsAttribute(string oldName) {
        }
    }
}
