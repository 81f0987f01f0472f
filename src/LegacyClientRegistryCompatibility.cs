/*
 * Prepares the classic client's registry settings. Prepare turns the folder into a full path and
 * checks that the executable exists in it. It then writes ExePath and InstCDPath under a per-user
 * VirtualStore key in the 64-bit view. When the process runs as an administrator, it also writes
 * them under a 32-bit machine key. WriteAndVerify reads every write back, and access, security and
 * I/O failures during the writes come out as InvalidOperationException.
 */
using System.IO;
using System.Security.Principal;
using Microsoft.Win32;

namespace Talvario.Launcher.App;

/// <summary>
/// Registry locations that compiled legacy clients can check before creating a malformed path.
/// </summary>
internal static class LegacyClientRegistryCompatibility {
    private const string InstallPath = @"SOFTWARE\Origin Worlds Online\Ultima Online\1.0";
    private const string VirtualStorePath = @"Software\Classes\VirtualStore\MACHINE\SOFTWARE\WOW6432Node\Origin Worlds Online\Ultima Online\1.0";

    /// <summary>
    /// The executable name is joined to the folder with Path.Combine, so a rooted executable path
    /// replaces the folder entirely in the stored ExePath.
    /// </summary>
    public static void Prepare(string clientFolder, string executable) {
        if (!OperatingSystem.IsWindows())
            throw new PlatformNotSupportedException("The classic client requires Windows.");

        // A relative folder is resolved against the process's current directory, so the registry
        // always receives absolute paths.
        string folder = Path.GetFullPath(clientFolder);
        string client = Path.Combine(folder, executable);
        if (!File.Exists(client))
            throw new FileNotFoundException("Client executable not found.", client);

        // The platform and file checks sit outside this try, so their exceptions reach the caller
        // unwrapped.
        try {
            // Current-user virtual-store data can be written without machine elevation.
            using (var virtualStore = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64))
            using (var key = virtualStore.CreateSubKey(VirtualStorePath, writable: true)
                           ?? throw new IOException("Cannot create per-user client settings.")) {
                WriteAndVerify(key, client, folder);
            }

            // Older 32-bit clients may resolve this path inside their own registry view.
            // Only use it when the process is already elevated.
            using (var identity = WindowsIdentity.GetCurrent()) {
                if (new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator)) {
                    // On 64-bit Windows the Registry32 view of LocalMachine lands under
                    // WOW6432Node, the location 32-bit clients read.
                    using var installation = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                    using var key = installation.CreateSubKey(InstallPath, writable: true)
                                    ?? throw new IOException("Cannot create 32-bit client installation settings.");
                    WriteAndVerify(key, client, folder);
                }
            }
        } catch (Exception ex) when (ex is UnauthorizedAccessException or System.Security.SecurityException or IOException) {
            throw new InvalidOperationException(
                "Unable to configure the client installation paths: " + ex.Message, ex);
        }
    }

    /// <summary>
    /// A missing or non-string value reads back as null and fails the comparison, and the
    /// case-insensitive match accepts values whose letter case was changed by the store.
    /// </summary>
    private static void WriteAndVerify(RegistryKey key, string client, string folder) {
        key.SetValue("ExePath", client, RegistryValueKind.String);
        key.SetValue("InstCDPath", folder, RegistryValueKind.String);

        if (!string.Equals(key.GetValue("ExePath") as string, client, StringComparison.OrdinalIgnoreCase)
            || !string.Equals(key.GetValue("InstCDPath") as string, folder, StringComparison.OrdinalIgnoreCase))
            throw new IOException("client installation paths could not be verified.");
    }
}
