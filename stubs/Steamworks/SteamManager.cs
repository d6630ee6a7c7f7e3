// Plain stand-in for Steamworks.NET (no Steam client), written from the game's calls.

/// <summary>Steamworks.NET's SteamManager script (global namespace). The stand-in client is always ready.
/// The game only reads <see cref="Initialized"/>, so it is a plain class; the host pumps
/// callbacks with <see cref="Steamworks.SteamAPI.RunCallbacks"/> (the real script does so in Update).</summary>
public class SteamManager
{
    /// <summary>
    /// Fixed true, unlike Steamworks.NET, where it stays false until SteamAPI.Init succeeds.
    /// </summary>
    public static bool Initialized => true;
}
