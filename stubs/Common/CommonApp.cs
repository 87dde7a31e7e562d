// Stand-in for the shared client application core: the application object with its service registry, context-menu configurations and properties.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Connectivity.Common
{
    /// <summary>The running client application. The host's application class derives from it; the last one created is Instance.</summary>
    public class CommonApp
    {
        private readonly Dictionary<string, object> m_properties = new Dictionary<string, object>();

        public CommonApp() { Instance = this; }

        public static CommonApp Instance { get; protected set; }

        /// <summary>True while forms are built by a designer (no application is running).</summary>
        public static bool DesignMode => Instance == null;

        /// <summary>The main window; the host sets it when its window is created.</summary>
        public virtual Form MainForm { get; set; }

        public virtual Icon Icon { get; set; }

        public ServiceRegistry Services { get; } = new ServiceRegistry();

        public ContextManager ContextManager { get; } = new ContextManager();

        public bool TryGetProperty<T>(string name, out T value)
        {
            lock (m_properties)
            {
                if (m_properties.TryGetValue(name, out object o) && o is T t) { value = t; return true; }
            }
            value = default(T);
            return false;
        }

        public void SetProperty<T>(string name, T value)
        {
            lock (m_properties) m_properties[name] = value;
        }
    }

    /// <summary>Services registered by type, optionally under a key.</summary>
    public class ServiceRegistry
    {
        private readonly Dictionary<Type, object> m_services = new Dictionary<Type, object>();
        private readonly Dictionary<Type, Dictionary<object, object>> m_keyed = new Dictionary<Type, Dictionary<object, object>>();

        public void Add<T>(T service) where T : class
        {
            lock (this) m_services[typeof(T)] = service;
        }

        public void Add<T>(T service, object key) where T : class => Add<T, object>(service, key);

        public void Add<T, K>(T service, K key) where T : class
        {
            lock (this)
            {
                if (!m_keyed.TryGetValue(typeof(T), out var map)) m_keyed[typeof(T)] = map = new Dictionary<object, object>();
                map[key] = service;
            }
        }

        public T Get<T>() where T : class
        {
            lock (this)
            {
                if (m_services.TryGetValue(typeof(T), out object s)) return (T)s;
                return m_services.Values.OfType<T>().FirstOrDefault();
            }
        }

        public T Get<T, K>(K key) where T : class
        {
            lock (this)
            {
                if (key != null && m_keyed.TryGetValue(typeof(T), out var map) && map.TryGetValue(key, out object s)) return (T)s;
                return null;
            }
        }

        public IEnumerable<T> GetAll<T>() where T : class
        {
            lock (this)
            {
                var list = new List<T>();
                if (m_services.TryGetValue(typeof(T), out object s)) list.Add((T)s);
                if (m_keyed.TryGetValue(typeof(T), out var map)) list.AddRange(map.Values.Cast<T>());
                return list;
            }
        }

        public bool Remove<T>() where T : class
        {
            lock (this) return m_services.Remove(typeof(T));
        }
    }

    /// <summary>Context configurations (such as context menus) kept per object type: a default list and named ones.</summary>
    public class ContextManager
    {
        private readonly Dictionary<Type, List<object>> m_defaults = new Dictionary<Type, List<object>>();
        private readonly Dictionary<(Type, string), List<object>> m_named = new Dictionary<(Type, string), List<object>>();

        public void CreateDefaultConfiguration<T>(Type objectType, IEnumerable<T> items)
        {
            lock (this) m_defaults[objectType] = items.Cast<object>().ToList();
        }

        public IList<T> GetDefaultConfiguration<T>(Type objectType)
        {
            lock (this)
            {
                foreach (Type t in TypeChain(objectType, false))
                    if (m_defaults.TryGetValue(t, out var list)) return list.OfType<T>().ToList();
            }
            return new List<T>();
        }

        /// <summary>Registers the configuration named id for the type (replacing one registered before under that name).</summary>
        public void CreateConfiguration<T>(Type objectType, string id, T item)
        {
            lock (this) m_named[(objectType, id)] = new List<object> { item };
        }

        /// <summary>Registers several configurations under one name for the type.</summary>
        public void CreateConfiguration<T>(Type objectType, string id, IEnumerable<T> items)
        {
            lock (this) m_named[(objectType, id)] = items.Cast<object>().ToList();
        }

        /// <summary>The configurations named id for the type, its base types or its interfaces; exactTypeOnly limits the search to the type itself.</summary>
        public IList<T> GetConfiguration<T>(Type objectType, string id, bool exactTypeOnly)
        {
            lock (this)
            {
                foreach (Type t in TypeChain(objectType, exactTypeOnly))
                    if (m_named.TryGetValue((t, id), out var list)) return list.OfType<T>().ToList();
            }
            return null;
        }

        private static IEnumerable<Type> TypeChain(Type type, bool exactOnly)
        {
            yield return type;
            if (exactOnly || type == null) yield break;
            for (Type b = type.BaseType; b != null; b = b.BaseType) yield return b;
            foreach (Type i in type.GetInterfaces()) yield return i;
        }
    }
}
