// Stand-in for Unity's message dispatch (Unity engine): finds Awake, Update and the other message methods by
// name on a MonoBehaviour, of any visibility, and calls them, logging what they throw as Unity does.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo> _cache = new Dictionary<(Type, string), MethodInfo>();
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        static MethodInfo Find(Type type, string name, int args)
        {
            if (_cache.TryGetValue((type, name + args), out var m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                foreach (var candidate in t.GetMethods(Flags | BindingFlags.DeclaredOnly))
                    if (candidate.Name == name && candidate.GetParameters().Length == args && !candidate.IsGenericMethod) { m = candidate; break; }
            return _cache[(type, name + args)] = m;
        }

        public static void Call(MonoBehaviour mb, string name) => Invoke(mb, name, null);

        public static object Invoke(MonoBehaviour mb, string name, object arg)
        {
            var m = Find(mb.GetType(), name, 0);
            if (m == null) return null;
            try { return m.Invoke(mb, null); }
            catch (Exception e) { EngineLoop.Report(e); return null; }
        }

        public static void Send(MonoBehaviour mb, string name, object value)
        {
            var m = Find(mb.GetType(), name, 1) ?? Find(mb.GetType(), name, 0);
            if (m == null) return;
            try { m.Invoke(mb, m.GetParameters().Length == 1 ? new[] { value } : null); }
            catch (Exception e) { EngineLoop.Report(e); }
        }
    }
}
