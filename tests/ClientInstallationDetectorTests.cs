/*
 * Checks folder detection against the isolated clients root, which the base class empties before
 * each test.
 */
using Talvario.Launcher.App;
using Talvario.Launcher.Core;
using Xunit;

namespace Talvario.Launcher.Tests;

[Collection("Isolated")]
public sealed class ClientInstallationDetectorTests : IsolatedModeTest
{
    private static readonly ClientProfile Profile = Catalog.Profiles[0];

    [Fact]
    public void FindGivesTheCompleteClientFoldersInOrder()
    {
        var b = MakeFolder("B-client", Profile.RequiredFiles);
        var a = MakeFolder("a-client", Profile.RequiredFiles);
        // Lacks the first required file, so it must not be found.
        MakeFolder("c-client", Profile.RequiredFiles.Skip(1));

        // Expects case-insensitive name order: "a-client" before "B-client", though ordinal order
        // would put B first.
        Assert.Equal(new[] { a, b }, ClientInstallationDetector.Find(Profile));
    }

    [Fact]
    public void FindWithoutAClientsRootGivesNothing()
    {
        // The base constructor deleted the root, so no clients root exists.
        Assert.Empty(ClientInstallationDetector.Find(Profile));
    }

    private static string MakeFolder(string name, IEnumerable<string> files)
    {
        var path = Path.Combine(LauncherTestMode.ClientsRoot, name);
        Directory.CreateDirectory(path);
        foreach (var file in files) File.WriteAllText(Path.Combine(path, file), "");
        return path;
    }
}
