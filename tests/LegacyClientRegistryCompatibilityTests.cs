/*
 * Checks that preparing a nonexistent folder fails, with the expected exception depending on the
 * platform.
 */
using Talvario.Launcher.App;
using Xunit;

namespace Talvario.Launcher.Tests;

public sealed class LegacyClientRegistryCompatibilityTests
{
    [Fact]
    public void PrepareIsRefusedOffWindowsOrWithoutTheExecutable()
    {
        // A fresh GUID name gives a folder that does not exist.
        var missing = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        var ex = Record.Exception(() => LegacyClientRegistryCompatibility.Prepare(missing, "client.exe"));

        Assert.IsType(OperatingSystem.IsWindows() ? typeof(FileNotFoundException) : typeof(PlatformNotSupportedException), ex);
    }
}
