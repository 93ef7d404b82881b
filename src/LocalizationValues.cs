/// <summary>
/// Maps the selected language to the Addressables path of its misc text file, one file per
/// language. English is the default for the static field and the fallback for any value outside the
/// listed cases.
/// </summary>
public static class LocalizationValues
{
    public static Language language;
    
    public static void Start()
    {
    }
    
    public static string GetMiscPath()
    {
        switch (language)
        {
            case Language.English: return "Assets/Text/misc.json";
            case Language.Spanish: return "Assets/Text/misc-es.json";
            case Language.German: return "Assets/Text/misc-de.json";
            case Language.French: return "Assets/Text/misc-fr.json";
            case Language.Italian: return "Assets/Text/misc-it.json";
            case Language.Dutch: return "Assets/Text/misc-nl.json";
            case Language.Portuguese: return "Assets/Text/misc-pt.json";
        }
        
        // Reached only for a value cast outside the enum, which then gets the English file.
        return "Assets/Text/misc.json";
    }
    
    public enum Language
    {
        English,
        Spanish,
        German,
        French,
        Italian,
        Dutch,
        Portuguese,
    }
}
