using System;

public static class Const
{
    /// <summary>
    /// The game server's base address, from the setting GAME_SERVER_URL; a loopback address when it is unset.
    /// </summary>
    public static string URL_BASE = Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "http://127.0.0.1:8080/";
    public const string CafeURL = "https://cafe.example.org/";
}
