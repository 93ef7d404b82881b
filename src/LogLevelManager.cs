/*
 * Applies one log filter, chosen in the inspector, to the loggers of the localization service and
 * its sources and localizers. ExecuteAlways lets Awake run in the editor too, and OnValidate
 * reapplies the filter whenever the field changes in the inspector. Logging thus follows the
 * setting without entering play mode.
 */
using NoSuchStudio.Common;
using NoSuchStudio.Common.Service;
using NoSuchStudio.Localization;
using NoSuchStudio.Localization.Localizers;
using NoSuchStudio.Localization.Source;
using UnityEngine;

[ExecuteAlways]
public class LogLevelManager : NoSuchMonoBehaviour
{
    [SerializeField]
    private LogType localizationFilter;

    void Awake()
    {
        SyncLoggers();
    }

    void OnValidate()
    {
        SyncLoggers();
    }

    public void SyncLoggers()
    {
        // Item1 of each returned pair is the logger, and each listed type needs its own line to be
        // filtered.
        UnityObjectLoggerExt.GetLoggerByType<Service<LocalizationService>>().Item1.filterLogType = localizationFilter;
        UnityObjectLoggerExt.GetLoggerByType<LocalizationService>().Item1.filterLogType = localizationFilter;
        UnityObjectLoggerExt.GetLoggerByType<LocaleDatabase>().Item1.filterLogType = localizationFilter;
        UnityObjectLoggerExt.GetLoggerByType<StandaloneTranslationSource>().Item1.filterLogType = localizationFilter;
        UnityObjectLoggerExt.GetLoggerByType<AudioSourceClipMappedLocalizer>().Item1.filterLogType = localizationFilter;
        UnityObjectLoggerExt.GetLoggerByType<ImageTransformLocalizer>().Item1.filterLogType = localizationFilter;
        UnityObjectLoggerExt.GetLoggerByType<ImageSpriteMappedLocalizer>().Item1.filterLogType = localizationFilter;
        UnityObjectLoggerExt.GetLoggerByType<TextLocalizer>().Item1.filterLogType = localizationFilter;
    }
}
