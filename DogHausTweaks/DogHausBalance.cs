using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx;
using BepInEx.Logging;
using HarmonyLib;

namespace DogHausBalance {

/// <summary>
/// Switches plug-ins off by GUID: DogHausTweaks.disable.txt in the BepInEx config folder holds
/// one GUID a line. A missing file switches nothing off.
/// </summary>
public static class Kill {
    private const string FileName = "DogHausTweaks.disable.txt";

    public static bool IsOff(string guid) {
        string path = Path.Combine(Paths.ConfigPath, FileName);
        return File.Exists(path) && File.ReadAllLines(path).Any(line => line.Trim() == guid);
    }

    public static bool Off(string guid, ManualLogSource log) {
        if (!IsOff(guid)) { return false; }
        log.LogInfo(guid + " is switched off in " + FileName + ".");
        return true;
    }
}

/// <summary>
/// Applies patch classes one at a time and keeps count of those that applied and those that
/// failed, for the summary.
/// </summary>
public class HookReport {
    private readonly ManualLogSource log;
    private readonly string name;
    private readonly List<string> failed = new List<string>();
    private int applied;

    public HookReport(ManualLogSource log, string name) {
        this.log = log;
        this.name = name;
    }

    public void Patch(Harmony harmony, Type patch) {
        harmony.CreateClassProcessor(patch).Patch();
        applied++;
        log.LogInfo(name + ": hooked " + patch.Name);
    }

    public void Failed(Type patch, Exception ex) {
        failed.Add(patch.Name);
        log.LogError(name + ": " + patch.Name + " could not be applied: " + ex);
    }

    public void Summary() {
        log.LogInfo(name + ": " + applied + " of " + (applied + failed.Count) + " hooks applied"
            + (failed.Count == 0 ? "." : "; failed: " + string.Join(", ", failed)));
    }
}

/// <summary>
/// Logs an exception once for each key; later ones under the same key stay quiet, so a hook that
/// fails on every call does not flood the log.
/// </summary>
public static class Quiet {
    private static readonly ManualLogSource Log = new ManualLogSource("DogHausTweaks");
    private static readonly HashSet<string> Seen = new HashSet<string>();

    public static void Once(string key, Exception ex) {
        if (Seen.Add(key)) { Log.LogWarning(key + " failed: " + ex); }
    }
}

/// <summary>
/// Runs the registration code of a plug-in split off from DogHausTweaks on its behalf, and labels
/// the pieces it registered with its name.
/// </summary>
public static class ModSplit {
    private static readonly Dictionary<Piece, (string Guid, string Name)> Owners = new Dictionary<Piece, (string Guid, string Name)>();
    private static (string Guid, string Name)? shell;

    // True once WhichModAddedThis is loaded, also when it loads after this class; worked out once
    // and not on each Hud call.
    public static bool WmatLoaded { get; private set; }

    static ModSplit() {
        AppDomain.CurrentDomain.AssemblyLoad += (_, e) => WmatLoaded |= IsWmat(e.LoadedAssembly);
        WmatLoaded |= AppDomain.CurrentDomain.GetAssemblies().Any(IsWmat);
    }

    private static bool IsWmat(Assembly assembly) => assembly.GetName().Name == "WhichModAddedThis";

    public static void Shell(string guid, ManualLogSource log, Action report, Action body) {
        shell = (guid, log.SourceName);
        try {
            body();
        } finally {
            shell = null;
        }
        report?.Invoke();
    }

    // The piece families claim each piece they register for the plug-in whose shell is running.
    internal static void Claim(Piece piece) {
        if (shell != null) { Owners[piece] = shell.Value; }
    }

    public static void LabelPiece(string guid, Hud hud, Piece piece) {
        if (WmatLoaded || piece == null || !Owners.TryGetValue(piece, out var owner) || owner.Guid != guid) { return; }
        hud.m_pieceDescription += "\nMod: " + owner.Name;
    }
}
}
