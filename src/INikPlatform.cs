/*
 * Declares the contract a platform backend fulfils: reading, writing and deleting files by path,
 * setting and querying achievements, pause and user-profile queries, a per-frame Update and
 * Shutdown. GetFlags reports capabilities as combined bits, and achievements report one of three
 * states.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Each flag is its own bit, so flags combine with |; for example CannotQuit | HasAchievements has
/// the value 2 | 8 = 10.
/// </summary>
[Flags]
public enum NikPlatformFlags
{
    None = 0,
    AlwaysInFullscreen = 1 << 0,
    CannotQuit = 1 << 1,
    PrefersGamepad = 1 << 2,
    HasAchievements = 1 << 3,
    ShowsUserProfile = 1 << 4,
    ShowsXboxHints = 1 << 5,
    ShowsSwitchHints = 1 << 6,
    ShowsPS4Hints = 1 << 7,
    ShowsPS4JPHints = 1 << 8,
    ShowsPS5Hints = 1 << 9,
}

public enum NikAchievementState
{
    Unknown,
    Locked,
    Unlocked,
}

public interface INikPlatform
{
    IEnumerator InitializeAsync();
    string ReadFileString(string path);
    void WriteFileString(string path, string what);
    void DeleteFile(string path);
    void Update();
    NikPlatformFlags GetFlags();
    void SetAchievement(string achName);
    NikAchievementState GetAchievement(string achName);
    bool ShouldPause();
    string GetGamerTag(out bool changed);
    byte[] GetGamerPicPng(out bool changed);
    void Shutdown();
}
