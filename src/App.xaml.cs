using Talvario.Launcher.Core;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.Json;
namespace Talvario.Launcher.App;
public class App:System.Windows.Application
{
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks","10.0.13.0")]
    public void InitializeComponent(){StartupUri=new System.Uri("MainWindow.xaml",System.UriKind.Relative);}
    [System.STAThreadAttribute]
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks","10.0.13.0")]
    public static void Main(){App app=new App();app.InitializeComponent();app.Run();}
}
internal static partial class ClientInstallationDetector
{
    internal static List<string> Find(ClientProfile profile){var state=new DetectionState{roots=new(StringComparer.OrdinalIgnoreCase),matches=new(StringComparer.OrdinalIgnoreCase),profile=profile};if(LauncherTestMode.Enabled)AddRoot(LauncherTestMode.ClientsRoot,ref state);else{AddRoot(Path.Combine(AppContext.BaseDirectory,"Clients"),ref state);AddRoot(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles),ref state);AddRoot(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86),ref state);}foreach(var root in state.roots){AddMatch(root,ref state);foreach(var dir in Directory.EnumerateDirectories(root))AddMatch(dir,ref state);}PathProjection.CachedIdentity??=PathProjection.Instance.Identity;return state.matches.OrderBy(PathProjection.CachedIdentity,StringComparer.OrdinalIgnoreCase).ToList();}
    internal static bool IsClientFolder(string path,ClientProfile profile){var state=new DetectionState{profile=profile};return IsClientFolder(path,ref state);}
    private static void AddRoot(string path,ref DetectionState state){if(!string.IsNullOrWhiteSpace(path)&&Directory.Exists(path))state.roots.Add(Path.GetFullPath(path));}
    private static void AddMatch(string path,ref DetectionState state){if(IsClientFolder(path,ref state))state.matches.Add(path);}
    private static bool IsClientFolder(string path,ref DetectionState state){var probe=new FolderProbe{path=path};return state.profile.RequiredFiles.All(probe.ContainsFile);}
    private sealed class PathProjection
    {
        public static Func<string,string>? CachedIdentity;
        public static readonly PathProjection Instance=new PathProjection();
        internal string Identity(string s){return s;}
    }
    private sealed class FolderProbe
    {
        public string path;
        internal bool ContainsFile(string file){return File.Exists(Path.Combine(path,file));}
    }
    private struct DetectionState
    {
        public HashSet<string> roots;
        public HashSet<string> matches;
        public ClientProfile profile;
    }
}
internal sealed class LauncherPreferences
{
    public Dictionary<string,string> CustomClientFolders{get;set;}=new(StringComparer.OrdinalIgnoreCase);
    public Dictionary<string,bool> UseUoAssist{get;set;}=new(StringComparer.OrdinalIgnoreCase);
    public Dictionary<string,string> AssistantTools{get;set;}=new(StringComparer.OrdinalIgnoreCase);
    public Dictionary<string,string> WindowSizes{get;set;}=new(StringComparer.OrdinalIgnoreCase);
    public int OriginalAgeDefaultsVersion{get;set;}
    public bool VerifyBeforeLaunch{get;set;}=true;
    public bool RememberEra{get;set;}=true;
    public bool DetailedDiagnostics{get;set;}
    public string? LastEra{get;set;}
    private static string SettingsFile =>LauncherTestMode.Enabled?LauncherTestMode.PreferencesPath:Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),"ZalreRio","launcher-preferences.json");
    public static LauncherPreferences Load()
    {
        try
        {
            if(File.Exists(SettingsFile))
            {
                var p=JsonSerializer.Deserialize<LauncherPreferences>(File.ReadAllText(SettingsFile));
                if(p!=null)
                {
                    p.CustomClientFolders=new Dictionary<string,string>(p.CustomClientFolders??new(),StringComparer.OrdinalIgnoreCase);
                    p.UseUoAssist=new Dictionary<string,bool>(p.UseUoAssist??new(),StringComparer.OrdinalIgnoreCase);
                    p.AssistantTools=new Dictionary<string,string>(p.AssistantTools??new(),StringComparer.OrdinalIgnoreCase);
                    p.WindowSizes=new Dictionary<string,string>(p.WindowSizes??new(),StringComparer.OrdinalIgnoreCase);
                    // Preserve intent while moving from the old boolean preference.
                    foreach(var old in p.UseUoAssist)p.AssistantTools.TryAdd(old.Key,old.Value?"uoassist":"none");
                    p.UseUoAssist.Clear();
                    p.ApplyOriginalAgeDefaults();
                    return p;
                }
            }
        }
        catch(Exception){}
        var d=new LauncherPreferences();
        d.ApplyOriginalAgeDefaults();
        return d;
    }
    private void ApplyOriginalAgeDefaults()
    {
        if(OriginalAgeDefaultsVersion<1)
        {
            AssistantTools.TryAdd("uo1998","uoassist-1.17.1");
            WindowSizes.TryAdd("uo1998","fit-4x3");
            OriginalAgeDefaultsVersion=1;
        }
        foreach(var profile in Catalog.Profiles)
        {
            AssistantTools.TryAdd(profile.Id,"uoassist-1.17.1");
            if(profile.Id!="uo1998"&&AssistantTools[profile.Id]=="uoassist")
                AssistantTools[profile.Id]="uoassist-1.17.1";
        }
    }
    public void Save(){var f=SettingsFile;Directory.CreateDirectory(Path.GetDirectoryName(f)!);var t=f+".tmp";try{File.WriteAllText(t,JsonSerializer.Serialize(this,new JsonSerializerOptions{WriteIndented=true}));File.Move(t,f,true);}finally{if(File.Exists(t))File.Delete(t);}}
}
internal static class LauncherTestMode
{
    internal static bool Enabled=>string.Equals(Environment.GetEnvironmentVariable("TALVARIO_PHASE5B_TEST_MODE"),"ISOLATED",StringComparison.Ordinal);
    internal static string Root=>Path.Combine(Path.GetTempPath(),"Talvario-Phase5B-WPF-Isolated");
    internal static string ClientsRoot=>Path.Combine(Root,"Clients");
    internal static string PreferencesPath=>Path.Combine(Root,"launcher-preferences.json");
    internal static string ArtworkRoot=>Path.Combine(Root,"LauncherArtwork");
}
