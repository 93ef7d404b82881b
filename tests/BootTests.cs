/*
 * Starts the built host as a separate dotnet process with its save folder set through an
 * environment variable, then checks its exit code and the log lines of the boot sequence. One test
 * uses a new empty folder so no profile exists; the other saves a player and a master file first
 * and points the host at that same directory.
 */
using System.Diagnostics;
using System.IO;
using Xunit;

// The start command runs Boot, on a first run and again with a saved player profile.
public class BootTests
{
    static (int code, string output) RunHost(string saveFolder)
    {
        // The host is run from the test's working directory so it finds the same content files;
        // stdout and stderr are captured and joined, so a failed exit code shows the whole log.
        var start = new ProcessStartInfo("dotnet", Path.Combine(System.AppContext.BaseDirectory, "Host.dll") + " 30")
        {
            WorkingDirectory = Directory.GetCurrentDirectory(),
            RedirectStandardOutput = true,
            RedirectStandardError = true
        };
        start.Environment["UNITY_PERSISTENT_DATA_PATH"] = saveFolder;
        using var host = Process.Start(start);
        string output = host.StandardOutput.ReadToEnd() + host.StandardError.ReadToEnd();
        host.WaitForExit();
        return (host.ExitCode, output);
    }

    [Fact]
    public void FirstRunWritesTheMasterFileAndMovesOnToTheLogo()
    {
        GameContent.Use();
        // A new GUID folder holds no master file, so the host takes the first-run path and writes
        // one.
        string folder = Path.Combine(Path.GetTempPath(), "boot-first-" + System.Guid.NewGuid().ToString("N"));
        var (code, output) = RunHost(folder);
        Assert.True(code == 0, output);
        Assert.Contains("First run. Request fullscreen.", output);
        Assert.Contains("Boot completed", output);
        Assert.Contains("New scene state: CalreVikLogo", output);
        Assert.True(File.Exists(Path.Combine(folder, "master")));
    }

    [Fact]
    public void BootWithASavedProfileLoadsItAndMovesOn()
    {
        GameContent.Use();
        var profile = new SessionPlayerProfile.PlayerProfile { id = "ANNA" };
        SessionPlayerProfile.WritePlayer(profile);
        SessionPlayerProfile.WriteMaster(new SessionPlayerProfile.Master { active_id = "ANNA" });
        // The host reads the profile and master just written, so it boots as a returning player.
        var (code, output) = RunHost(SessionPlayerProfile.PLAYER_PROFILE_DIRECTORY);
        Assert.True(code == 0, output);
        Assert.Contains("Don't force fullscreen.", output);
        Assert.Contains("Boot completed", output);
        Assert.Contains("New scene state: CalreVikLogo", output);
    }
}
