// Stand-in for NoSuchStudio.Common (NoSuchStudio localisation package): the package's MonoBehaviour
// base, its per-type loggers with a LogType filter, and the Service<T> base of its services.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace NoSuchStudio.Common
{
    public class NoSuchMonoBehaviour : MonoBehaviour
    {
    }

    // One logger per package type; a message passes when its LogType is at or above filterLogType in
    // Unity's order (Error, Assert, Warning, Log), and exceptions always pass.
    public sealed class TypeLogger
    {
        readonly string _tag;

        internal TypeLogger(string tag) { _tag = tag; }

        public LogType filterLogType { get; set; } = LogType.Log;

        internal bool Allows(LogType type) => type == LogType.Exception || filterLogType == LogType.Exception || type <= filterLogType;

        internal void Log(LogType type, string message)
        {
            if (!Allows(type)) return;
            string text = "[" + _tag + "] " + message;
            switch (type)
            {
                case LogType.Error:
                case LogType.Assert:
                case LogType.Exception: Debug.LogError(text); break;
                case LogType.Warning: Debug.LogWarning(text); break;
                default: Debug.Log(text); break;
            }
        }
    }

    public static class UnityObjectLoggerExt
    {
        static readonly Dictionary<Type, TypeLogger> _loggers = new Dictionary<Type, TypeLogger>();

        static UnityObjectLoggerExt()
        {
            EngineLoop.Resetting += () => _loggers.Clear();
        }

        // Item2 is the tag the logger puts before its messages: the type's name.
        public static (TypeLogger, string) GetLoggerByType<T>()
        {
            Type type = typeof(T);
            if (!_loggers.TryGetValue(type, out TypeLogger logger))
                _loggers[type] = logger = new TypeLogger(TagOf(type));
            return (logger, TagOf(type));
        }

        static string TagOf(Type type)
        {
            if (!type.IsGenericType) return type.Name;
            string name = type.Name.Substring(0, type.Name.IndexOf('`'));
            return name + "<" + string.Join(",", Array.ConvertAll(type.GetGenericArguments(), TagOf)) + ">";
        }
    }
}

namespace NoSuchStudio.Common.Service
{
    public abstract class Service<T> : NoSuchMonoBehaviour where T : Service<T>
    {
    }
}
