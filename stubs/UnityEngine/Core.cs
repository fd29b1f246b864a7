// Stand-in for Unity's UnityEngine core: plain objects, scenes, scripts' messages and the frame loop,
// so the project's scripts run on this machine. It is not Unity: nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string _name;
		internal bool destroyed;

		public virtual string name { get { return _name; } set { _name = value; } }

		static bool isNull(Object o)
		{
			return ReferenceEquals(o, null) || o.destroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool an = isNull(a), bn = isNull(b);
			if (an || bn)
				return an && bn;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return !isNull(o);
		}

		public override bool Equals(object o)
		{
			if (o == null)
				return isNull(this);
			return ReferenceEquals(this, o);
		}

		public override int GetHashCode()
		{
			return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
		}

		public override string ToString()
		{
			return name + " (" + GetType().Name + ")";
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return clone(original, position, rotation, null);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)clone(original, position, rotation, null);
		}

		internal static GameObject InstantiateWith(GameObject original, Vector3 position, Quaternion rotation, Action<GameObject> beforeAwake)
		{
			return (GameObject)clone(original, position, rotation, null, beforeAwake);
		}

		static Object clone(Object original, Vector3? position, Quaternion? rotation, Transform parent, Action<GameObject> beforeAwake = null)
		{
			GameObject src = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<Object, Object>();
			Runtime.deferDepth++;
			GameObject go;
			try
			{
				go = Cloner.cloneTree(src, map);
				go.name = src.name + "(Clone)";
				if (parent != null)
					go.transform.SetParent(parent, false);
				if (position.HasValue)
					go.transform.position = position.Value;
				if (rotation.HasValue)
					go.transform.rotation = rotation.Value;
				if (beforeAwake != null)
					beforeAwake(go);
			}
			finally
			{
				Runtime.deferDepth--;
			}
			Runtime.flushDeferred();
			return map[original];
		}

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (obj == null)
				return;
			Runtime.destroyQueue.Add(new Runtime.PendingDestroy { obj = obj, time = Time.time + t });
		}

		public static void DestroyImmediate(Object obj)
		{
			Runtime.destroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? ((Component)target).gameObject;
			go.transform.root.gameObject.dontDestroy = true;
		}

		public static T FindObjectOfType<T>() where T : Component
		{
			return UnityHost.FindAll<T>().FirstOrDefault();
		}
	}

	public sealed class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal Transform _transform;
		internal bool _active = true;
		internal bool isAsset;
		internal bool dontDestroy;
		public string tag = "Untagged";

		public GameObject(string name)
		{
			this.name = name;
			isAsset = Runtime.buildingAsset > 0;
			_transform = new Transform();
			_transform.gameObject = this;
			components.Add(_transform);
			if (!isAsset)
				Runtime.register(this);
		}

		public Transform transform { get { return _transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return _active; } }

		public bool activeInHierarchy
		{
			get
			{
				if (isAsset || destroyed || !_active)
					return false;
				return _transform.parent == null || _transform.parent.gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			if (value == _active)
				return;
			bool was = activeInHierarchy;
			_active = value;
			if (was != activeInHierarchy)
				Runtime.activeChanged(this, !was);
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components)
				if (c is T && !c.destroyed)
					return (T)(object)c;
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType(c) && !c.destroyed)
					return c;
			return null;
		}

		public T[] GetComponents<T>()
		{
			return components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray();
		}

		/// <summary>
		/// Inactive children are searched here too, so a component on an inactive object can be
		/// returned, while Unity's GetComponentInChildren without includeInactive returns only
		/// components on active objects.
		/// </summary>
		public T GetComponentInChildren<T>()
		{
			T t = GetComponent<T>();
			if (t != null)
				return t;
			foreach (Transform child in _transform.children)
			{
				t = child.gameObject.GetComponentInChildren<T>();
				if (t != null)
					return t;
			}
			return default(T);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(r.type) == null)
					AddComponent(r.type);
			if (type == typeof(RectTransform))
				return becomeRect();
			var c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			Cloner.serializedDefaults(c);
			components.Add(c);
			if (activeInHierarchy && Runtime.deferDepth == 0)
				Runtime.awake(c);
			return c;
		}

		RectTransform becomeRect()
		{
			if (_transform is RectTransform)
				return (RectTransform)_transform;
			var r = new RectTransform();
			r.gameObject = this;
			r.copyFrom(_transform);
			_transform = r;
			components[0] = r;
			return r;
		}

		/// <summary>
		/// The whole name is compared, so a name with a '/' only matches an object named exactly
		/// that, while Unity's GameObject.Find treats '/' as a path through the hierarchy.
		/// </summary>
		public static GameObject Find(string name)
		{
			foreach (GameObject go in Runtime.objects)
				if (go.name == name && go.activeInHierarchy)
					return go;
			return null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return Runtime.objects.Where(go => go.tag == tag && go.activeInHierarchy).ToArray();
		}

		// Sends a message to every script of this object, whatever its state: the caller decides.
		internal bool SendToScripts(string method, params object[] args)
		{
			bool found = false;
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour && !c.destroyed)
					found |= Messages.Send(c, method, args);
			return found;
		}
	}

	public class Component : Object
	{
		internal GameObject _gameObject;

		public GameObject gameObject { get { return _gameObject; } internal set { _gameObject = value; } }
		public Transform transform { get { return _gameObject._transform; } }
		public override string name { get { return _gameObject.name; } set { _gameObject.name = value; } }
		public string tag { get { return _gameObject.tag; } set { _gameObject.tag = value; } }

		public T GetComponent<T>()
		{
			return _gameObject.GetComponent<T>();
		}

		public T[] GetComponents<T>()
		{
			return _gameObject.GetComponents<T>();
		}

		public T GetComponentInChildren<T>()
		{
			return _gameObject.GetComponentInChildren<T>();
		}

	}

	public class Behaviour : Component
	{
		internal bool _enabled = true;
		internal bool awoken;
		internal bool started;

		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (value == _enabled)
					return;
				_enabled = value;
				if (awoken && gameObject.activeInHierarchy)
					Messages.Send(this, value ? "OnEnable" : "OnDisable");
			}
		}
	}

	public class Coroutine : YieldInstruction
	{
		internal IEnumerator routine;
		internal MonoBehaviour owner;
		internal bool done;
		internal float resumeAt;
		internal int frame;
	}

	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public static void print(object message)
		{
			Debug.Log(message);
		}

		public void Invoke(string methodName, float time)
		{
			Runtime.invokes.Add(new Runtime.PendingInvoke { owner = this, method = methodName, time = Time.time + time, repeat = -1 });
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			Runtime.invokes.Add(new Runtime.PendingInvoke { owner = this, method = methodName, time = Time.time + time, repeat = repeatRate });
		}

		public void CancelInvoke()
		{
			Runtime.invokes.RemoveAll(i => i.owner == (object)this);
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { routine = routine, owner = this };
			Runtime.coroutines.Add(co);
			Runtime.advance(co);
			return co;
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Messages.find(GetType(), methodName, value == null ? 0 : 1);
			return StartCoroutine((IEnumerator)m.Invoke(this, value == null ? new object[0] : new object[] { value }));
		}
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform _parent;
		internal List<Transform> children = new List<Transform>();
		internal Vector3 _localPosition;
		internal Quaternion _localRotation = Quaternion.identity;
		internal Vector3 _localScale = new Vector3(1, 1, 1);

		internal void copyFrom(Transform t)
		{
			_localPosition = t._localPosition;
			_localRotation = t._localRotation;
			_localScale = t._localScale;
			_parent = t._parent;
			children = t.children;
			foreach (Transform c in children)
				c._parent = this;
			if (_parent != null)
				_parent.children[_parent.children.IndexOf(t)] = this;
		}

		public Transform parent
		{
			get { return _parent; }
			set { SetParent(value, true); }
		}

		public Transform root { get { return _parent == null ? this : _parent.root; } }

		public Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }
		public Quaternion localRotation { get { return _localRotation; } set { _localRotation = value; } }
		public Vector3 localScale { get { return _localScale; } set { _localScale = value; } }

		public Vector3 lossyScale
		{
			get { return _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale); }
		}

		public Vector3 position
		{
			get { return _parent == null ? _localPosition : _parent.TransformPoint(_localPosition); }
			set { _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return _parent == null ? _localRotation : _parent.rotation * _localRotation; }
			set { _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 right { get { return rotation * Vector3.right; } }

		public Vector3 TransformPoint(Vector3 p)
		{
			return position + rotation * Vector3.Scale(lossyScale, p);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 s = lossyScale;
			Vector3 l = Quaternion.Inverse(rotation) * (p - position);
			return new Vector3(s.x == 0 ? 0 : l.x / s.x, s.y == 0 ? 0 : l.y / s.y, s.z == 0 ? 0 : l.z / s.z);
		}

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == _parent)
				return;
			bool was = gameObject.activeInHierarchy;
			Vector3 pos = position;
			Quaternion rot = rotation;
			Vector3 scale = lossyScale;
			if (_parent != null)
				_parent.children.Remove(this);
			_parent = p;
			if (p != null)
				p.children.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				Vector3 ps = p == null ? new Vector3(1, 1, 1) : p.lossyScale;
				_localScale = new Vector3(ps.x == 0 ? 0 : scale.x / ps.x, ps.y == 0 ? 0 : scale.y / ps.y, ps.z == 0 ? 0 : scale.z / ps.z);
			}
			if (was != gameObject.activeInHierarchy)
				Runtime.activeChanged(gameObject, !was);
		}

		public Transform Find(string n)
		{
			Transform t = this;
			foreach (string part in n.Split('/'))
			{
				t = t.children.FirstOrDefault(c => c.name == part && !c.destroyed);
				if (t == null)
					return null;
			}
			return t;
		}

		public int childCount { get { return children.Count; } }

		public Transform GetChild(int index)
		{
			return children[index];
		}

		public IEnumerator GetEnumerator()
		{
			return children.ToArray().GetEnumerator();
		}

		public void Translate(Vector3 translation)
		{
			position += rotation * translation;
		}

		public void Rotate(Vector3 eulers)
		{
			_localRotation = _localRotation * Quaternion.Euler(eulers);
		}

		public void Rotate(float x, float y, float z)
		{
			Rotate(new Vector3(x, y, z));
		}

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}
	}

	public class RectTransform : Transform
	{
		/// <summary>
		/// This stub has no anchors or pivot, so anchoredPosition is just localPosition's x and y,
		/// while in Unity it is measured from the anchor reference point.
		/// </summary>
		public Vector2 anchoredPosition { get { return localPosition; } set { localPosition = new Vector3(value.x, value.y, localPosition.z); } }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type type;

		public RequireComponent(Type type)
		{
			this.type = type;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class TooltipAttribute : Attribute
	{
		/// <summary>
		/// The tooltip text is dropped here, while Unity's attribute keeps it in its tooltip field.
		/// </summary>
		public TooltipAttribute(string tooltip)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	// Finds and calls scripts' messages by name, public or private, as Unity does.
	internal static class Messages
	{
		static Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

		internal static MethodInfo find(Type type, string method, int argCount)
		{
			var key = (type, method, argCount);
			MethodInfo m;
			if (cache.TryGetValue(key, out m))
				return m;
			for (Type t = type; t != null && m == null; t = t.BaseType)
				foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (mi.Name != method)
						continue;
					ParameterInfo[] ps = mi.GetParameters();
					int required = ps.Count(p => !p.IsOptional);
					if ((argCount >= required && argCount <= ps.Length) || ps.Length == 0)
					{
						m = mi;
						break;
					}
				}
			cache[key] = m;
			return m;
		}

		internal static object[] fill(MethodInfo m, object[] args)
		{
			ParameterInfo[] ps = m.GetParameters();
			if (ps.Length == 0)
				return new object[0];
			var all = new object[ps.Length];
			for (int i = 0; i < ps.Length; i++)
				all[i] = i < args.Length ? args[i] : ps[i].DefaultValue;
			return all;
		}

		internal static bool Send(object target, string method, params object[] args)
		{
			MethodInfo m = find(target.GetType(), method, args.Length);
			if (m == null)
				return false;
			call(target, m, fill(m, args));
			return true;
		}

		internal static object call(object target, MethodInfo m, object[] args)
		{
			try
			{
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
		}
	}

	// Clones a hierarchy like Unity's Instantiate: fresh scripts, serialized fields copied, references
	// into the hierarchy pointed at the clones.
	internal static class Cloner
	{
		internal static GameObject cloneTree(GameObject src, Dictionary<Object, Object> map)
		{
			var pairs = new List<(Component, Component)>();
			GameObject go = cloneObject(src, null, map, pairs);
			foreach (var (from, to) in pairs)
				copyFields(from, to, map);
			return go;
		}

		static GameObject cloneObject(GameObject src, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
		{
			var go = new GameObject(src.name);
			go.tag = src.tag;
			go._active = src._active;
			if (src.transform is RectTransform)
				go.AddComponent<RectTransform>();
			go.transform._localPosition = src.transform._localPosition;
			go.transform._localRotation = src.transform._localRotation;
			go.transform._localScale = src.transform._localScale;
			if (parent != null)
			{
				go.transform._parent = parent;
				parent.children.Add(go.transform);
			}
			map[src] = go;
			map[src.transform] = go.transform;
			foreach (Component c in src.components)
			{
				if (c is Transform || c.destroyed)
					continue;
				var n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.gameObject = go;
				go.components.Add(n);
				map[c] = n;
				pairs.Add((c, n));
			}
			foreach (Transform child in src.transform.children)
				cloneObject(child.gameObject, go.transform, map, pairs);
			return go;
		}

		static void copyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			if (from is Behaviour)
				((Behaviour)to)._enabled = ((Behaviour)from)._enabled;
			foreach (FieldInfo f in serialized(from.GetType()))
				f.SetValue(to, copyValue(f.GetValue(from), map));
		}

		static IEnumerable<FieldInfo> serialized(Type type)
		{
			for (Type t = type; t != typeof(Behaviour) && t != typeof(Component) && t != null; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null) && copyable(f.FieldType))
						yield return f;
		}

		// Unity's serializer leaves no serialized string, array or list null.
		internal static void serializedDefaults(Component c)
		{
			foreach (FieldInfo f in serialized(c.GetType()))
			{
				if (f.GetValue(c) != null || f.FieldType.IsValueType)
					continue;
				if (f.FieldType == typeof(string))
					f.SetValue(c, "");
				else if (f.FieldType.IsArray)
					f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
				else if (f.FieldType.IsGenericType)
					f.SetValue(c, Activator.CreateInstance(f.FieldType));
			}
		}

		/// <summary>
		/// A field whose type is a custom class is not copyable here. Instantiate leaves it as the
		/// clone's initializers set it, and serializedDefaults leaves it null. Unity copies fields
		/// of serializable classes and does not leave them null.
		/// </summary>
		static bool copyable(Type t)
		{
			if (t.IsArray)
				return copyable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return copyable(t.GetGenericArguments()[0]);
			return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t);
		}

		static object copyValue(object v, Dictionary<Object, Object> map)
		{
			if (v is Object)
			{
				Object o;
				return map.TryGetValue((Object)v, out o) ? o : v;
			}
			if (v is Array)
			{
				var a = (Array)((Array)v).Clone();
				for (int i = 0; i < a.Length; i++)
					a.SetValue(copyValue(a.GetValue(i), map), i);
				return a;
			}
			if (v is IList && v.GetType().IsGenericType)
			{
				var l = (IList)Activator.CreateInstance(v.GetType());
				foreach (object e in (IList)v)
					l.Add(copyValue(e, map));
				return l;
			}
			return v;
		}
	}

	// The frame loop and the live objects.
	internal static class Runtime
	{
		internal class PendingInvoke
		{
			public MonoBehaviour owner;
			public string method;
			public float time;
			public float repeat;
		}

		internal class PendingDestroy
		{
			public Object obj;
			public float time;
		}

		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<PendingInvoke> invokes = new List<PendingInvoke>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<PendingDestroy> destroyQueue = new List<PendingDestroy>();
		internal static List<Action> posted = new List<Action>();
		internal static List<GameObject> deferred = new List<GameObject>();
		internal static int deferDepth;
		internal static int buildingAsset;
		internal static bool inFrame;
		internal static string pendingScene;
		internal static float levelLoadTime;
		internal static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

		internal static void register(GameObject go)
		{
			objects.Add(go);
			if (deferDepth > 0)
				deferred.Add(go);
		}

		static IEnumerable<Transform> subtree(Transform t)
		{
			yield return t;
			foreach (Transform c in t.children.ToArray())
				foreach (Transform d in subtree(c))
					yield return d;
		}

		internal static void awake(Component c)
		{
			var b = c as MonoBehaviour;
			if (b == null || b.destroyed)
			{
				if (c is Behaviour)
					((Behaviour)c).awoken = true;
				return;
			}
			if (!b.awoken)
			{
				b.awoken = true;
				Messages.Send(b, "Awake");
			}
			if (b._enabled && !b.destroyed && b.gameObject.activeInHierarchy)
				Messages.Send(b, "OnEnable");
		}

		internal static void flushDeferred()
		{
			if (deferDepth > 0)
				return;
			List<GameObject> list = deferred;
			deferred = new List<GameObject>();
			foreach (GameObject go in list)
				if (go.activeInHierarchy)
					foreach (Component c in go.components.ToArray())
						if (c is Behaviour && !((Behaviour)c).awoken && go.activeInHierarchy)
							awake(c);
		}

		// go and the children below it that are active themselves: those whose state changed.
		static IEnumerable<Transform> activeSubtree(Transform t)
		{
			yield return t;
			foreach (Transform c in t.children.ToArray())
				if (c.gameObject._active)
					foreach (Transform d in activeSubtree(c))
						yield return d;
		}

		internal static void activeChanged(GameObject go, bool nowActive)
		{
			foreach (Transform t in activeSubtree(go.transform).ToArray())
			{
				GameObject g = t.gameObject;
				foreach (Component c in g.components.ToArray())
				{
					var b = c as Behaviour;
					if (b == null || b.destroyed)
						continue;
					if (nowActive)
					{
						if (deferDepth == 0 && g.activeInHierarchy)
							awake(b);
					}
					else if (b.awoken)
					{
						if (b._enabled)
							Messages.Send(b, "OnDisable");
						foreach (Coroutine co in coroutines)
							if (co.owner == (object)b)
								co.done = true;
					}
				}
			}
		}

		internal static void destroyNow(Object obj)
		{
			if (obj.destroyed)
				return;
			var go = obj as GameObject;
			if (go == null)
			{
				var c = (Component)obj;
				var b = c as Behaviour;
				if (b != null && b.awoken && c.gameObject.activeInHierarchy)
				{
					if (b._enabled)
						Messages.Send(b, "OnDisable");
					Messages.Send(b, "OnDestroy");
				}
				c.destroyed = true;
				c.gameObject.components.Remove(c);
				return;
			}
			bool active = go.activeInHierarchy;
			foreach (Transform t in subtree(go.transform).ToArray())
			{
				foreach (Component c in t.gameObject.components.ToArray())
				{
					var b = c as Behaviour;
					if (b != null && b.awoken && active && t.gameObject.activeInHierarchy)
					{
						if (b._enabled)
							Messages.Send(b, "OnDisable");
						Messages.Send(b, "OnDestroy");
					}
				}
			}
			foreach (Transform t in subtree(go.transform).ToArray())
			{
				foreach (Component c in t.gameObject.components)
					c.destroyed = true;
				t.gameObject.destroyed = true;
				objects.Remove(t.gameObject);
			}
			if (go.transform._parent != null)
				go.transform._parent.children.Remove(go.transform);
		}

		static bool alive(Behaviour b)
		{
			return !b.destroyed && b._enabled && b.gameObject.activeInHierarchy;
		}

		static void broadcast(string method, bool onlyStarted)
		{
			foreach (MonoBehaviour b in UnityHost.AllScripts().ToArray())
			{
				if (!alive(b) || (onlyStarted && !b.started))
					continue;
				MethodInfo m = Messages.find(b.GetType(), method, 0);
				if (m != null)
					Messages.call(b, m, new object[0]);
			}
		}

		internal static void startPending()
		{
			for (int pass = 0; pass < 10; pass++)
			{
				MonoBehaviour[] pending = UnityHost.AllScripts().Where(b => b.awoken && !b.started).ToArray();
				if (pending.Length == 0)
					return;
				foreach (MonoBehaviour b in pending)
				{
					if (b.started || !alive(b))
						continue;
					b.started = true;
					Messages.Send(b, "Start");
				}
			}
		}

		internal static void advance(Coroutine co)
		{
			if (co.done)
				return;
			object current;
			try
			{
				if (!co.routine.MoveNext())
				{
					co.done = true;
					return;
				}
				current = co.routine.Current;
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				co.done = true;
				return;
			}
			// `yield return null` waits for the next frame, WaitForSeconds for its time.
			co.resumeAt = current is WaitForSeconds ? Time.time + ((WaitForSeconds)current).seconds : 0f;
			co.frame = Time.frameCount;
		}

		static void runCoroutines()
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done || co.owner.destroyed || !co.owner.gameObject.activeInHierarchy)
				{
					co.done = true;
					continue;
				}
				if (co.frame == Time.frameCount || Time.time < co.resumeAt - 1e-5f)
					continue;
				advance(co);
			}
			coroutines.RemoveAll(c => c.done);
		}

		static void runInvokes()
		{
			foreach (PendingInvoke i in invokes.OrderBy(i => i.time).ToArray())
			{
				if (!invokes.Contains(i) || Time.time < i.time - 1e-5f)
					continue;
				if (i.owner.destroyed)
				{
					invokes.Remove(i);
					continue;
				}
				if (i.repeat > 0)
					i.time += i.repeat;
				else
					invokes.Remove(i);
				Messages.Send(i.owner, i.method);
			}
		}

		static void runDestroys()
		{
			foreach (PendingDestroy d in destroyQueue.ToArray())
			{
				if (Time.time < d.time - 1e-5f)
					continue;
				destroyQueue.Remove(d);
				destroyNow(d.obj);
			}
		}

		internal static void loadScene(string name)
		{
			Action build;
			if (!scenes.TryGetValue(name, out build))
				throw new ArgumentException("Scene '" + name + "' is not registered");
			foreach (GameObject go in objects.ToArray())
				if (go.transform._parent == null && !go.dontDestroy && !go.destroyed)
					destroyNow(go);
			destroyQueue.RemoveAll(d => d.obj.destroyed);
			deferDepth++;
			try
			{
				build();
			}
			finally
			{
				deferDepth--;
			}
			flushDeferred();
			levelLoadTime = Time.time;
			SceneManagement.SceneManager.raiseLoaded(name);
		}

		internal static void step(float dt)
		{
			inFrame = true;
			try
			{
				Time.deltaTime = dt * Time.timeScale;
				Time.time += Time.deltaTime;
				Time.frameCount++;
				Input.beginFrame();
				List<Action> now = posted;
				posted = new List<Action>();
				foreach (Action a in now)
				{
					try
					{
						a();
					}
					catch (Exception e)
					{
						Debug.LogException(e);
					}
				}
				startPending();
				// This frame never sends FixedUpdate and calls OnGUI once, while Unity also runs
				// FixedUpdate steps and may call OnGUI several times a frame, once for each GUI
				// event.
				Physics2D.Simulate();
				Physics2D.MouseDown();
				broadcast("Update", true);
				runInvokes();
				runCoroutines();
				broadcast("LateUpdate", true);
				startPending();
				SpriteRenderer.UpdateVisibility();
				broadcast("OnGUI", true);
				runDestroys();
			}
			finally
			{
				inFrame = false;
			}
			if (pendingScene != null)
			{
				string s = pendingScene;
				pendingScene = null;
				loadScene(s);
			}
		}
	}

	// The host's side of the stand-in: what the Unity player does (register scenes and prefabs,
	// run frames) and a reset between tests.
	public static class UnityHost
	{
		public static event Action OnReset;
		public static bool QuitRequested;
		public static List<string> Errors = new List<string>();

		public static void RegisterScene(string name, Action build)
		{
			Runtime.scenes[name] = build;
		}

		public static void RegisterPrefab(string name, Func<GameObject> build)
		{
			Runtime.buildingAsset++;
			try
			{
				GameObject go = build();
				go.name = name;
				Runtime.prefabs[name] = go;
			}
			finally
			{
				Runtime.buildingAsset--;
			}
		}

		public static void Step(float deltaTime = 0.02f)
		{
			Runtime.step(deltaTime);
		}

		public static void Run(float seconds, float deltaTime = 0.02f)
		{
			for (float t = 0; t < seconds - 1e-4f; t += deltaTime)
				Runtime.step(deltaTime);
		}

		public static void Reset()
		{
			foreach (GameObject go in Runtime.objects)
			{
				go.destroyed = true;
				foreach (Component c in go.components)
					c.destroyed = true;
			}
			Runtime.objects.Clear();
			Runtime.invokes.Clear();
			Runtime.coroutines.Clear();
			Runtime.destroyQueue.Clear();
			Runtime.posted.Clear();
			Runtime.deferred.Clear();
			Runtime.deferDepth = 0;
			Runtime.buildingAsset = 0;
			Runtime.pendingScene = null;
			Runtime.scenes.Clear();
			Runtime.prefabs.Clear();
			Runtime.levelLoadTime = 0;
			Time.time = 0;
			Time.frameCount = 0;
			Time.timeScale = 1;
			Time.deltaTime = 0.02f;
			PlayerPrefs.DeleteAll();
			Random.InitState(0);
			Input.reset();
			Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			Cursor.visible = true;
			QuitRequested = false;
			Errors.Clear();
			SceneManagement.SceneManager.reset();
			if (OnReset != null)
				OnReset();
		}

		internal static void Post(Action a)
		{
			Runtime.posted.Add(a);
		}

		// A snapshot, so scripts called while it is walked may add or remove objects.
		internal static List<T> FindAll<T>() where T : Component
		{
			var found = new List<T>();
			foreach (GameObject go in Runtime.objects)
				if (go.activeInHierarchy)
					foreach (Component c in go.components)
						if (c is T && !c.destroyed)
							found.Add((T)c);
			return found;
		}

		internal static IEnumerable<MonoBehaviour> AllScripts()
		{
			return FindAll<MonoBehaviour>().Where(b => b._enabled);
		}
	}

	public static class Resources
	{
		public static Object Load(string path)
		{
			GameObject go;
			// Only prefabs registered under this exact name are found, while Unity looks the path
			// up in the project's Resources folders.
			return Runtime.prefabs.TryGetValue(path, out go) ? go : null;
		}
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; } = 0.02f;
		public static float time { get; internal set; }
		public static float timeScale { get; set; } = 1;
		public static int frameCount { get; internal set; }
		public static float timeSinceLevelLoad { get { return time - Runtime.levelLoadTime; } }
	}

	public enum NetworkReachability
	{
		NotReachable,
		ReachableViaCarrierDataNetwork,
		ReachableViaLocalAreaNetwork
	}

	public static class Application
	{
		public static int targetFrameRate = -1;
		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

		/// <summary>
		/// Nothing shuts down here. OnApplicationQuit goes at once to the scripts on active objects
		/// and QuitRequested is set, while a Unity player quits.
		/// </summary>
		public static void Quit()
		{
			foreach (MonoBehaviour b in UnityHost.FindAll<MonoBehaviour>().ToArray())
				Messages.Send(b, "OnApplicationQuit");
			UnityHost.QuitRequested = true;
		}
	}

	public static class SystemInfo
	{
		/// <summary>
		/// The identifier is built from the machine name, while Unity returns an identifier of the
		/// device itself.
		/// </summary>
		public static string deviceUniqueIdentifier { get { return "device-" + Environment.MachineName; } }
	}

	public static class Cursor
	{
		public static bool visible = true;
	}

	public static class PlayerPrefs
	{
		/// <summary>
		/// Values are kept in memory only and are cleared by DeleteAll on each reset, while Unity's
		/// PlayerPrefs are stored between runs.
		/// </summary>
		static Dictionary<string, object> values = new Dictionary<string, object>();

		public static void SetInt(string key, int value) { values[key] = value; }
		public static void SetFloat(string key, float value) { values[key] = value; }
		public static void SetString(string key, string value) { values[key] = value; }
		public static int GetInt(string key, int defaultValue = 0) { object v; return values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0f) { object v; return values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { object v; return values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }
		public static bool HasKey(string key) { return values.ContainsKey(key); }
		public static void DeleteAll() { values.Clear(); }
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}

		public static void LogWarning(object message)
		{
			Console.WriteLine("Warning: " + message);
		}

		public static void LogError(object message)
		{
			UnityHost.Errors.Add("" + message);
			Console.Error.WriteLine("Error: " + message);
		}

		public static void LogException(Exception e)
		{
			UnityHost.Errors.Add(e.ToString());
			Console.Error.WriteLine(e);
		}

		/// <summary>
		/// Draws nothing, while Unity draws the line in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f, bool depthTest = true)
		{
		}
	}

	public enum KeyCode
	{
		Escape, Space, Alpha1, Alpha2, Alpha3, D, Q, S, Z, Mouse0
	}

	public static class Input
	{
		static HashSet<KeyCode> down = new HashSet<KeyCode>();
		static HashSet<KeyCode> nextDown = new HashSet<KeyCode>();
		static Dictionary<string, float> axes = new Dictionary<string, float>();
		public static Vector3 mousePosition;

		static KeyCode code(string name)
		{
			return (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
		}

		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyDown(string name) { return GetKeyDown(code(name)); }
		/// <summary>
		/// GetKey reads the same set as GetKeyDown, so a key counts only in the one frame after
		/// PressKey, while in Unity GetKey stays true every frame the key is held.
		/// </summary>
		public static bool GetKey(KeyCode key) { return down.Contains(key); }
		public static bool GetKey(string name) { return GetKey(code(name)); }
		public static bool GetMouseButtonDown(int button) { return down.Contains(KeyCode.Mouse0 + button); }

		/// <summary>
		/// An unknown axis name gives 0 here, while Unity throws for an axis that is not set up.
		/// </summary>
		public static float GetAxis(string axisName)
		{
			float v;
			return axes.TryGetValue(axisName, out v) ? v : 0f;
		}

		// Host side: what the person at the screen does.
		public static void PressKey(KeyCode key) { nextDown.Add(key); }
		public static void PressMouseButton(int button) { nextDown.Add(KeyCode.Mouse0 + button); }
		public static void SetAxis(string axisName, float value) { axes[axisName] = value; }

		internal static void beginFrame()
		{
			down = nextDown;
			nextDown = new HashSet<KeyCode>();
		}

		internal static void reset()
		{
			down.Clear();
			nextDown.Clear();
			axes.Clear();
			mousePosition = Vector3.zero;
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
	}

	public enum LoadSceneMode
	{
		Single,
		Additive
	}

	public static class SceneManager
	{
		public static event Action<Scene, LoadSceneMode> sceneLoaded;
		static Scene active;

		public static Scene GetActiveScene()
		{
			return active;
		}

		// Loads at the end of the current frame, or at once when called between frames.
		public static void LoadScene(string sceneName)
		{
			// Called between frames, this loads the scene at once, while Unity's LoadScene never
			// loads immediately but in the next frame.
			if (Runtime.inFrame)
				Runtime.pendingScene = sceneName;
			else
				Runtime.loadScene(sceneName);
		}

		internal static void raiseLoaded(string name)
		{
			active = new Scene { name = name };
			if (sceneLoaded != null)
				foreach (Action<Scene, LoadSceneMode> handler in sceneLoaded.GetInvocationList())
				{
					try
					{
						handler(active, LoadSceneMode.Single);
					}
					catch (Exception e)
					{
						Debug.LogException(e);
					}
				}
		}

		internal static void reset()
		{
			sceneLoaded = null;
			active = new Scene();
		}
	}
}
