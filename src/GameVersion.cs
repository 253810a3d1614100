/*
 * Holds compile-time constants for the game's version, build number and title.
 */
using System;

public static class GameVersion
{
    public const string Version   = "1.2.9";
    public const int    Build     = 21208;
    public const string GameTitle = "Tropic Town - Island City Bay";
}
