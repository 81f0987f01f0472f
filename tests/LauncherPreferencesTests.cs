/*
 * Checks how preferences load from the isolated preferences path: defaults when the file is
 * missing or unreadable, migration of older assistant flags, and a save-then-load round trip.
 */
using Talvario.Launcher.App;
using Xunit;

namespace Talvario.Launcher.Tests;

[Collection("Isolated")]
public sealed class LauncherPreferencesTests : IsolatedModeTest
{
    [Fact]
    public void NoFileGivesTheDefaults()
    {
        var p = LauncherPreferences.Load();

        Assert.Equal("uoassist-1.17.1", p.AssistantTools["uo1998"]);
        Assert.Equal("uoassist-1.17.1", p.AssistantTools["classic"]);
        Assert.Equal("fit-4x3", p.WindowSizes["uo1998"]);
        Assert.Equal(1, p.OriginalAgeDefaultsVersion);
        Assert.True(p.VerifyBeforeLaunch);
        Assert.True(p.RememberEra);
    }

    [Fact]
    public void OldAssistantFlagsMoveIntoAssistantTools()
    {
        WriteFile("""{"UseUoAssist":{"uo1998":true,"classic":true,"other":false}}""");

        var p = LauncherPreferences.Load();

        Assert.Equal("uoassist", p.AssistantTools["uo1998"]);
        Assert.Equal("uoassist-1.17.1", p.AssistantTools["classic"]);
        // True for uo1998 becomes "uoassist", true for classic keeps its default version string,
        // false becomes "none", and the old flags are cleared.
        Assert.Equal("none", p.AssistantTools["other"]);
        Assert.Empty(p.UseUoAssist);
    }

    [Fact]
    public void CorruptFileGivesTheDefaults()
    {
        WriteFile("{ not json");

        var p = LauncherPreferences.Load();

        Assert.Equal("uoassist-1.17.1", p.AssistantTools["uo1998"]);
        Assert.Equal(1, p.OriginalAgeDefaultsVersion);
    }

    [Fact]
    public void SaveThenLoadKeepsEraAndCustomFolder()
    {
        var p = LauncherPreferences.Load();
        p.LastEra = "classic";
        p.CustomClientFolders["classic"] = @"D:\Games\Client";
        p.Save();

        var loaded = LauncherPreferences.Load();

        Assert.Equal("classic", loaded.LastEra);
        // Looking up "CLASSIC" expects the loaded folder map to ignore key case.
        Assert.Equal(@"D:\Games\Client", loaded.CustomClientFolders["CLASSIC"]);
        // Saving must leave no temporary file beside the preferences file.
        Assert.False(File.Exists(LauncherTestMode.PreferencesPath + ".tmp"));
    }

    private static void WriteFile(string json)
    {
        // The root may not exist, since the base class deletes it before each test.
        Directory.CreateDirectory(LauncherTestMode.Root);
        File.WriteAllText(LauncherTestMode.PreferencesPath, json);
    }
}
