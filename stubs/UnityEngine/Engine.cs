// Stands in for Unity's player loop. Engine.Frame() is the one member that Unity does not have:
// the host calls it to run one frame of 1/60 s, so runs repeat exactly.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        // Per type and name: the methods that can take a message, with their one parameter's type (null for none).
        static readonly Dictionary<(Type, string), (MethodInfo method, Type parameter)[]> methods = new Dictionary<(Type, string), (MethodInfo, Type)[]>();

        static int frameCount;

        /// <summary>
        /// One frame in Unity's order: pending Starts, FixedUpdate, the physics step, mouse messages,
        /// Update, coroutines, OnGUI, then destroys and a requested scene load.
        /// </summary>
        public static void Frame()
        {
            frameCount++;
            Time.time = frameCount * Time.deltaTime;
            foreach (MonoBehaviour b in Live())
                if (!b.started)
                {
                    b.started = true;
                    Invoke(b, "Start", null);
                }
            Call("FixedUpdate");
            Physics.Step();
            if (Input.GetMouseButtonDown(0) && Camera.main != null && Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out RaycastHit hit))
                hit.collider.gameObject.SendMessage("OnMouseDown", null, SendMessageOptions.DontRequireReceiver);
            Call("Update");
            foreach (Coroutine coroutine in coroutines.ToArray())
                if (coroutine.resumeFrame <= frameCount && coroutine.resumeTime <= Time.time && coroutines.Contains(coroutine) && !Step(coroutine))
                    coroutines.Remove(coroutine);
            GUI.labels.Clear();
            Call("OnGUI");
            foreach (Object o in pendingDestroy.ToArray()) DestroyNow(o);
            pendingDestroy.Clear();
            Input.EndFrame();
            SceneManager.EndFrame();
        }

        /// <summary>Behaviours that get frame messages: enabled, on an active object, not destroyed.</summary>
        static IEnumerable<MonoBehaviour> Live()
        {
            return behaviours.ToArray().Where(b => !b.destroyed && b.enabled && b.gameObject.activeInHierarchy);
        }

        static void Call(string message)
        {
            foreach (MonoBehaviour b in Live())
                if (b.started) Invoke(b, message, null);
        }

        /// <summary>Calls the named method (any visibility, 0 or 1 parameter); false when there is none.</summary>
        internal static bool Invoke(MonoBehaviour target, string name, object arg)
        {
            (MethodInfo method, Type parameter)[] found;
            if (!methods.TryGetValue((target.GetType(), name), out found))
            {
                var list = new List<(MethodInfo, Type)>();
                for (Type t = target.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        ParameterInfo[] parameters = m.GetParameters();
                        if (m.Name == name && parameters.Length <= 1) list.Add((m, parameters.Length == 1 ? parameters[0].ParameterType : null));
                    }
                methods[(target.GetType(), name)] = found = list.ToArray();
            }
            var chosen = found.FirstOrDefault(m => m.parameter != null && (arg == null ? !m.parameter.IsValueType : m.parameter.IsInstanceOfType(arg)));
            if (chosen.method == null) chosen = found.FirstOrDefault(m => m.parameter == null);
            if (chosen.method == null) return false;
            try
            {
                chosen.method.Invoke(target, chosen.parameter == null ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            return true;
        }

        /// <summary>Runs a coroutine to its next yield; false when it has ended.</summary>
        internal static bool Step(Coroutine coroutine)
        {
            try
            {
                if (!coroutine.routine.MoveNext()) return false;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return false;
            }
            var wait = coroutine.routine.Current as WaitForSeconds;
            coroutine.resumeFrame = frameCount + 1;
            coroutine.resumeTime = wait != null ? Time.time + wait.seconds : 0;
            return true;
        }

        /// <summary>Awake, then OnEnable, for a behaviour whose object is active in the hierarchy.</summary>
        internal static void Wake(MonoBehaviour b)
        {
            if (b.destroyed || !b.gameObject.activeInHierarchy) return;
            if (!b.awoken)
            {
                b.awoken = true;
                Invoke(b, "Awake", null);
            }
            if (b.enabled && !b.enableCalled && !b.destroyed && b.gameObject.activeInHierarchy)
            {
                b.enableCalled = true;
                Invoke(b, "OnEnable", null);
            }
        }

        internal static void Activate(GameObject go)
        {
            foreach (MonoBehaviour b in go.GetComponents<MonoBehaviour>()) Wake(b);
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) Activate(child.gameObject);
        }

        /// <summary>OnDisable for the object and its children; their coroutines stop.</summary>
        internal static void Deactivate(GameObject go)
        {
            foreach (MonoBehaviour b in go.GetComponents<MonoBehaviour>())
            {
                coroutines.RemoveAll(c => c.owner == b);
                if (b.enableCalled)
                {
                    b.enableCalled = false;
                    Invoke(b, "OnDisable", null);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) Deactivate(child.gameObject);
        }

        internal static void DestroyNow(Object o)
        {
            if (o == null) return;
            var go = o as GameObject;
            if (go == null)
            {
                var component = (Component)o;
                if (component is MonoBehaviour b)
                {
                    if (b.enableCalled) Invoke(b, "OnDisable", null);
                    behaviours.Remove(b);
                    coroutines.RemoveAll(c => c.owner == b);
                }
                component.gameObject.components.Remove(component);
                component.destroyed = true;
                return;
            }
            if (go.activeInHierarchy) Deactivate(go);
            foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
            foreach (Component c in go.components.ToArray())
                if (!(c is Transform)) DestroyNow(c);
            go.transform.SetParentRaw(null);
            objects.Remove(go);
            go.transform.destroyed = true;
            go.destroyed = true;
        }

        /// <summary>Destroys every object of the current scene at once (a scene load).</summary>
        internal static void DestroyScene()
        {
            foreach (GameObject go in objects.ToArray())
                if (go.transform.parent == null) DestroyNow(go);
        }
    }
}
