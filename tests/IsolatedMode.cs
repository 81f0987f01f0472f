using Talvario.Launcher.App;
using Xunit;

namespace Talvario.Launcher.Tests;

[CollectionDefinition("Isolated", DisableParallelization = true)]
public sealed class IsolatedCollection { }

/// <summary>
/// Turns on the launcher's isolated test mode and starts each test from an empty root.
/// </summary>
public abstract class IsolatedModeTest : IDisposable
{
    protected IsolatedModeTest()
    {
        Environment.SetEnvironmentVariable("TALVARIO_PHASE5B_TEST_MODE", "ISOLATED");
        Dispose();
    }

    public void Dispose()
    {
        if (Directory.Exists(LauncherTestMode.Root)) Directory.Delete(LauncherTestMode.Root, true);
    }
}
