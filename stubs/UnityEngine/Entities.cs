// Stand-in for the game engine's entity systems (Unity.Entities): every ComponentSystem subclass in
// the loaded assemblies is created once and updated each frame; GetEntities<T> fills T's fields from
// the components of active GameObjects that carry an enabled GameObjectEntity.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Unity.Entities
{
    public class GameObjectEntity : MonoBehaviour { }

    public abstract class ComponentSystem
    {
        private static readonly List<ComponentSystem> systems = new List<ComponentSystem>();
        private static readonly HashSet<Assembly> scanned = new HashSet<Assembly>();
        private static readonly Dictionary<Type, FieldInfo[]> layouts = new Dictionary<Type, FieldInfo[]>();

        protected abstract void OnUpdate();

        protected T[] GetEntities<T>() where T : struct
        {
            if (!layouts.TryGetValue(typeof(T), out var fields))
                layouts[typeof(T)] = fields = typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            var found = new List<T>();
            foreach (var g in Engine.objects)
            {
                if (g.destroyed || !g.activeInHierarchy || !(g.GetComponent<GameObjectEntity>() is GameObjectEntity e) || !e.isActiveAndEnabled) continue;
                object entity = new T();
                var complete = true;
                foreach (var f in fields)
                {
                    var c = g.GetComponent(f.FieldType);
                    if (c == null) { complete = false; break; }
                    f.SetValue(entity, c);
                }
                if (complete) found.Add((T)entity);
            }
            return found.ToArray();
        }

        internal static void UpdateAll()
        {
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (!scanned.Add(a) || a != typeof(ComponentSystem).Assembly && Array.TrueForAll(a.GetReferencedAssemblies(), n => n.Name != "Stubs")) continue;
                Type[] types;
                try { types = a.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types; }
                foreach (var t in types)
                    if (t != null && !t.IsAbstract && typeof(ComponentSystem).IsAssignableFrom(t))
                        systems.Add((ComponentSystem)Activator.CreateInstance(t, true));
            }
            foreach (var s in systems)
            {
                // Only OnUpdate is called, in the order the systems were found; the package also
                // calls creation and start-running callbacks and orders systems by their update
                // attributes.
                try { s.OnUpdate(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        internal static void Reset()
        {
            systems.Clear();
            scanned.Clear();
        }
    }
}
