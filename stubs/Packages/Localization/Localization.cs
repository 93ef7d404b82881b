// Stand-in for NoSuchStudio.Localization (NoSuchStudio localisation package): the current language
// kept by LocalizationService, the Locale it is given as, and the components the game's scenes hold.
// It keeps state and logs through its type logger; it translates nothing itself.
using System;
using NoSuchStudio.Common;
using NoSuchStudio.Common.Service;
using NoSuchStudio.Localization.Source;
using UnityEngine;

namespace NoSuchStudio.Localization
{
    public readonly struct Locale : IEquatable<Locale>
    {
        readonly string _code;

        Locale(string code) { _code = code; }

        public static explicit operator Locale(string code) => new Locale(code);

        public bool Equals(Locale other) => string.Equals(_code, other._code, StringComparison.OrdinalIgnoreCase);
        public override bool Equals(object obj) => obj is Locale other && Equals(other);
        public override int GetHashCode() => _code == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(_code);
        public override string ToString() => _code ?? "";
    }

    public class LocalizationService : Service<LocalizationService>
    {
        static Locale _current;

        static LocalizationService()
        {
            EngineLoop.Resetting += () => _current = default;
        }

        public static Locale CurrentLanguage
        {
            get => _current;
            set
            {
                if (value.Equals(_current)) return;
                _current = value;
                UnityObjectLoggerExt.GetLoggerByType<LocalizationService>().Item1.Log(LogType.Log, "Current language set to " + value);
            }
        }
    }

    public class LocaleDatabase : ScriptableObject
    {
    }

    public class JsonTranslationSource : StandaloneTranslationSource
    {
    }
}

namespace NoSuchStudio.Localization.Source
{
    public class StandaloneTranslationSource : NoSuchMonoBehaviour
    {
    }
}

namespace NoSuchStudio.Localization.Localizers
{
    public class TextLocalizer : NoSuchMonoBehaviour
    {
    }

    public class TMProTextLocalizer : NoSuchMonoBehaviour
    {
        public string phrase;
    }

    public class AudioSourceClipMappedLocalizer : NoSuchMonoBehaviour
    {
    }

    public class ImageTransformLocalizer : NoSuchMonoBehaviour
    {
    }

    public class ImageSpriteMappedLocalizer : NoSuchMonoBehaviour
    {
    }
}
