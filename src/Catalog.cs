namespace Talvario.Launcher.Core;

/// <summary>
/// An era's client: the executable the launcher starts and the files a complete client folder holds.
/// </summary>
internal sealed record ClientProfile(string Id, string DisplayName, string Executable, IReadOnlyList<string> RequiredFiles);

/// <summary>
/// The eras the launcher offers.
/// </summary>
internal static class Catalog
{
    public static IReadOnlyList<ClientProfile> Profiles { get; } = [
        new("uo1998", "Original 1998 client", "client.exe", ["client.exe", "map0.mul", "tiledata.mul"]),
        new("classic", "Later classic client", "client.exe", ["client.exe", "map0.mul", "tiledata.mul"]),
    ];
}
