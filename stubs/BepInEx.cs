// Stand-in for BepInEx, the mod loader that hosts the plug-in: only the members that the plug-in
// and DogHausTweaks call, with logging to the console.
using System;
using System.IO;
using System.Reflection;
using UnityEngine;

namespace BepInEx {

public class BaseUnityPlugin : MonoBehaviour {
    // The loader names each plug-in's log after its BepInPlugin name.
    protected BaseUnityPlugin() {
        Logger = new Logging.ManualLogSource(GetType().GetCustomAttribute<BepInPlugin>().Name);
    }

    protected Logging.ManualLogSource Logger { get; }
}

[AttributeUsage(AttributeTargets.Class)]
public class BepInPlugin : Attribute {
    public BepInPlugin(string GUID, string Name, string Version) {
        this.GUID = GUID;
        this.Name = Name;
        this.Version = Version;
    }

    public string GUID { get; }
    public string Name { get; }
    public string Version { get; }
}

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public class BepInDependency : Attribute {
    public enum DependencyFlags { HardDependency = 1, SoftDependency = 2 }

    public BepInDependency(string DependencyGUID, DependencyFlags Flags = DependencyFlags.HardDependency) { }

    public BepInDependency(string DependencyGUID, string MinimumDependencyVersion) { }
}

public static class Paths {
    public static string ConfigPath { get; } = Path.Combine(Directory.GetCurrentDirectory(), "BepInEx", "config");
}
}

namespace BepInEx.Configuration {
// Present only so that the namespace the plug-in names exists; nothing in it is called.
public class ConfigFile { }
}

namespace BepInEx.Logging {

public class ManualLogSource {
    public ManualLogSource(string sourceName) { SourceName = sourceName; }

    public string SourceName { get; }

    public void LogInfo(object data) { Log("Info", data); }
    public void LogWarning(object data) { Log("Warning", data); }
    public void LogError(object data) { Log("Error", data); }

    private void Log(string level, object data) {
        Console.WriteLine("[" + level + ": " + SourceName + "] " + data);
    }
}
}
