/*
 * Sets the screen up at boot. LoadRes applies the active profile's window, fullscreen and music
 * settings and remembers them in OptionsManager; GotoFS switches to fullscreen at the monitor's
 * resolution, as a first run asks.
 */
using UnityEngine;

public static class ScreenResManager
{
    public static void LoadRes()
    {
        // Without a profile the screen is left as it is and OptionsManager keeps its defaults.
        if (SessionPlayerProfile.active == null)
            return;
        SessionPlayerProfile.ApplyActivePlayerOptions();
        OptionsManager.lastGlobalConfig = SessionPlayerProfile.active.globalConfig;
    }

    public static void GotoFS()
    {
        Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, true);
        OptionsManager.lastGlobalConfig.Fullscreen = true;
    }
}
