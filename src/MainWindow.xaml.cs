/*
 * Lets the user pick a catalog era, shows a client folder for it and starts that era's executable
 * from that folder. Changing the era refreshes the detected folder. A launch compares that folder
 * with the folder text to decide whether to store the text as a custom folder. Preferences load
 * once when the window is built and are saved only after the client process starts.
 */
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Talvario.Launcher.Core;

namespace Talvario.Launcher.App;

/// <summary>
/// The launcher's borderless window: pick an era, check its client folder and start the client.
/// </summary>
public partial class MainWindow : Window
{
    private readonly LauncherPreferences preferences = LauncherPreferences.Load();
    /// <summary>
    /// Empty when no complete client folder was found for the selected era.
    /// </summary>
    private string detectedFolder = "";

    public MainWindow() {
        InitializeComponent();
        Eras.ItemsSource = Catalog.Profiles;
        // With RememberEra on and LastEra "classic", the later classic client is selected;
        // otherwise, or for an unknown id, the first profile is.
        Eras.SelectedItem = Catalog.Profiles.FirstOrDefault(p => preferences.RememberEra && p.Id == preferences.LastEra)
            ?? Catalog.Profiles[0];
    }

    private ClientProfile Profile => (ClientProfile)Eras.SelectedItem;

    private void OnSourceInitialized(object? sender, EventArgs e) => WindowWorkArea.FitLauncher(this);

    private void OnEraChanged(object sender, SelectionChangedEventArgs e) {
        detectedFolder = ClientInstallationDetector.Find(Profile).FirstOrDefault() ?? "";
        Folder.Text = preferences.CustomClientFolders.TryGetValue(Profile.Id, out var custom) ? custom : detectedFolder;
    }

    private void OnLaunch(object sender, RoutedEventArgs e) {
        string folder = Folder.Text;
        try {
            if (preferences.VerifyBeforeLaunch && !ClientInstallationDetector.IsClientFolder(folder, Profile)) {
                MessageBox.Show(this, $"The folder does not hold a complete client: {string.Join(", ", Profile.RequiredFiles)}.");
                return;
            }
            LegacyClientRegistryCompatibility.Prepare(folder, Profile.Executable);
            Process.Start(new ProcessStartInfo(Path.Combine(folder, Profile.Executable)) { WorkingDirectory = folder });
            if (preferences.RememberEra) preferences.LastEra = Profile.Id;
            // A folder equal to the detected one, ignoring case, is not stored as custom.
            if (!string.Equals(folder, detectedFolder, StringComparison.OrdinalIgnoreCase)) preferences.CustomClientFolders[Profile.Id] = folder;
            preferences.Save();
        } catch (Exception ex) {
            MessageBox.Show(this, preferences.DetailedDiagnostics ? ex.ToString() : ex.Message);
        }
    }

    private void OnClose(object sender, RoutedEventArgs e) => Close();
}
