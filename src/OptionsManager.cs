/*
 * Keeps the display and volume settings last applied, so a player created while no profile is
 * active starts with them.
 */
public static class OptionsManager
{
    public static SessionPlayerProfile.GlobalConfig lastGlobalConfig = new SessionPlayerProfile.GlobalConfig();
}
