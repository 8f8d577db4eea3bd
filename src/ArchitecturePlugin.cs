/*
 * Adds building pieces to the game through Harmony postfixes. For eight piece groups, a postfix on
 * ZNetScene.Awake calls Register with the scene. For the ladder, heavy gate, fence, grand gate and
 * beam groups, three more postfixes on ObjectDB.Awake, ObjectDB.CopyOtherDB and local-player
 * OnSpawned call Again, and a Hud postfix adds a label line. The plugin's Awake checks two
 * switches through Kill, then applies each patch class one at a time through Register and has
 * HookReport summarise them. The static Log is assigned before any patch is applied, so every
 * postfix can write to it.
 */
using System;
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using UnityEngine;
using DogHausBalance;

namespace DogHausArchitectureMod {

/// <summary>
/// Registers the LadderSix group into the scene at ZNetScene.Awake; this is the only ladder hook
/// that receives the ZNetScene instance, while the other three call Again with no argument.
/// </summary>
[HarmonyPatch(typeof(ZNetScene), nameof(ZNetScene.Awake))]
internal static class ZNetScene_Awake_ArchLadder {
    /// <summary>
    /// Priority.Last places this postfix late among postfixes on ZNetScene.Awake, and HarmonyBefore
    /// and HarmonyAfter pin it ahead of any doghaus.piecebalance postfix and behind any
    /// BalrondFurnitureReborn postfix on the same method.
    /// </summary>
    [HarmonyBefore("doghaus.piecebalance")]
    [HarmonyPriority(Priority.Last)]
    [HarmonyAfter("balrond.astafaraios.BalrondFurnitureReborn")]
    private static void Postfix(ZNetScene __instance) {
        try {
            // Shell is handed this plugin's GUID, the shared log, null and the work as a delegate;
            // the delegate captures __instance, so Register gets the scene that is waking.
            ModSplit.Shell(ArchitecturePlugin.GUID, ArchitecturePlugin.Log, null, delegate {
            	DogHausQoL.LadderSix.Register(__instance);
            });
        } catch (Exception ex) { // never abort the rest of the Awake chain
            // Register failures are written as a warning with the full exception every time,
            // unlike the Again hooks below, which pass theirs to Quiet.Once.
            ArchitecturePlugin.Log.LogWarning("Wood Ladder 6m could not be registered (DogHausTweaks will): " + ex);
        }
    }
}

/// <summary>
/// Calls LadderSix.Again after ObjectDB.Awake; it keeps the ordering after the furniture mod but
/// has no HarmonyBefore for piecebalance, unlike the scene hook.
/// </summary>
[HarmonyPatch(typeof(ObjectDB), nameof(ObjectDB.Awake))]
internal static class ObjectDB_Awake_ArchLadder {
    [HarmonyPriority(Priority.Last)]
    [HarmonyAfter("balrond.astafaraios.BalrondFurnitureReborn")]
    private static void Postfix() {
        try {
            ModSplit.Shell(ArchitecturePlugin.GUID, ArchitecturePlugin.Log, null, delegate {
            	DogHausQoL.LadderSix.Again();
            });
        } catch (Exception ex) { Quiet.Once("Architecture: LadderSix ObjectDB.Awake", ex); }
    }
}

/// <summary>
/// Repeats the same LadderSix.Again call after ObjectDB.CopyOtherDB, with the same priority and
/// ordering as the ObjectDB.Awake hook.
/// </summary>
[HarmonyPatch(typeof(ObjectDB), nameof(ObjectDB.CopyOtherDB))]
internal static class ObjectDB_CopyOtherDB_ArchLadder {
    [HarmonyPriority(Priority.Last)]
    [HarmonyAfter("balrond.astafaraios.BalrondFurnitureReborn")]
    private static void Postfix() {
        try {
            ModSplit.Shell(ArchitecturePlugin.GUID, ArchitecturePlugin.Log, null, delegate {
            	DogHausQoL.LadderSix.Again();
            });
        } catch (Exception ex) { Quiet.Once("Architecture: LadderSix ObjectDB.CopyOtherDB", ex); }
    }
}

[HarmonyPatch(typeof(Player), nameof(Player.OnSpawned))]
internal static class Player_OnSpawned_ArchLadder {
    private static void Postfix(Player __instance) {
        // Returns at once for any Player other than Player.m_localPlayer, so Again runs only when
        // the local player spawns.
        if (__instance != Player.m_localPlayer) { return; }
        try {
            ModSplit.Shell(ArchitecturePlugin.GUID, ArchitecturePlugin.Log, null, delegate {
            	DogHausQoL.LadderSix.Again();
            });
        } catch (Exception ex) { Quiet.Once("Architecture: LadderSix Player.OnSpawned", ex); }
    }
}
/// <summary>
/// Same Register pattern as the ladder, for HeavyGateWood, but ordered after
/// blacks7ar.FineWoodBuildPieces instead of the furniture mod.
/// </summary>
[HarmonyPatch(typeof(ZNetScene), nameof(ZNetScene.Awake))]
internal static class ZNetScene_Awake_ArchGate {
    [HarmonyPriority(Priority.Last)]
    [HarmonyBefore("doghaus.piecebalance")]
    [HarmonyAfter("blacks7ar.FineWoodBuildPieces")]
    private static void Postfix(ZNetScene __instance) {
        try {
            ModSplit.Shell(ArchitecturePlugin.GUID, ArchitecturePlugin.Log, null, delegate {
            	DogHausQoL.HeavyGateWood.Register(__instance);
            });
        } catch (Exception ex) {
            ArchitecturePlugin.Log.LogWarning("Heavy Wood Gate could not be registered (DogHausTweaks will): " + ex);
        }
    }
}
/// <summary>
/// HeavyGateWood.Again after ObjectDB.Awake, ordered after FineWoodBuildPieces and with no
/// piecebalance constraint.
/// </summary>
[HarmonyPatch(typeof(ObjectDB), nameof(ObjectDB.Awake))]
internal static class ObjectDB_Awake_ArchGate {
    [HarmonyPriority(Priority.Last)]
    [HarmonyAfter("blacks7ar.FineWoodBuildPieces")]
    private static void Postfix() {
        try {
            ModSplit.Shell(ArchitecturePlugin.GUID, ArchitecturePlugin.Log, null, delegate {
            	DogHausQoL.HeavyGateWood.Again();
            });
        } catch (Exception ex) { Quiet.Once("Architecture: HeavyGateWood ObjectDB.Awake", ex); }
    }
}
/// <summary>
/// HeavyGateWood.Again again after ObjectDB.CopyOtherDB.
/// </summary>
[HarmonyPatch(typeof(ObjectDB), nameof(ObjectDB.CopyOtherDB))]
internal static class ObjectDB_CopyOtherDB_ArchGate {
    [HarmonyPriority(Priority.Last)]
    [HarmonyAfter("blacks7ar.FineWoodBuildPieces")]
    private static void Postfix() {
        try {
            ModSplit.Shell(ArchitecturePlugin.GUID, ArchitecturePlugin.Log, null, delegate {
            	DogHausQoL.HeavyGateWood.Again();
            });
        } catch (Exception ex) { Quiet.Once("Architecture: HeavyGateWood CopyOtherDB", ex); }
    }
}
[HarmonyPatch(typeof(Player), nameof(Player.OnSpawned))]
internal static class Player_OnSpawned_ArchGate {
    private static void Postfix(Player __instance) {
        // Same local-player filter as the ladder spawn hook.
        if (__instance != Player.m_localPlayer) { return; }
        try {
            ModSplit.Shell(ArchitecturePlugin.GUID, ArchitecturePlugin.Log, null, delegate {
            	DogHausQoL.HeavyGateWood.Again();
            });
        } catch (Exception ex) { Quiet.Once("Architecture: HeavyGateWood OnSpawned", ex); }
    }
}
/// <summary>
/// FenceSizes follows the same four-hook pattern, ordered after
/// balrond.astafaraios.BalrondConstructions and, for the scene hook, before piecebalance.
/// </summary>
[HarmonyPatch(typeof(ZNetScene), nameof(ZNetScene.Awake))]
internal static class ZNetScene_Awake_ArchFence {
    [HarmonyBefore("doghaus.piecebalance")]
    [HarmonyPriority(Priority.Last)]
    [HarmonyAfter("balrond.astafaraios.BalrondConstructions")]
    private static void Postfix(ZNetScene __instance) {
        try {
            ModSplit.Shell(ArchitecturePlugin.GUID, ArchitecturePlugin.Log, null, delegate {
            	DogHausQoL.FenceSizes.Register(__instance);
            });
        } catch (Exception ex) {
            ArchitecturePlugin.Log.LogWarning("Fence sizes could not be registered (DogHausTweaks will): " + ex);
        }
    }
}
/// <summary>
/// FenceSizes.Again after ObjectDB.Awake.
/// </summary>
[HarmonyPatch(typeof(ObjectDB), nameof(ObjectDB.Awake))]
internal static class ObjectDB_Awake_ArchFence {
    [HarmonyPriority(Priority.Last)]
    [HarmonyAfter("balrond.astafaraios.BalrondConstructions")]
    private static void Postfix() {
        try {
            ModSplit.Shell(ArchitecturePlugin.GUID, ArchitecturePlugin.Log, null, delegate {
            	DogHausQoL.FenceSizes.Again();
            });
        } catch (Exception ex) { Quiet.Once("Architecture: FenceSizes ObjectDB.Awake", ex); }
    }
}
/// <summary>
/// FenceSizes.Again after ObjectDB.CopyOtherDB.
/// </summary>
[HarmonyPatch(typeof(ObjectDB), nameof(ObjectDB.CopyOtherDB))]
internal static class ObjectDB_CopyOtherDB_ArchFence {
    [HarmonyPriority(Priority.Last)]
    [HarmonyAfter("balrond.astafaraios.BalrondConstructions")]
    private static void Postfix() {
        try {
            ModSplit.Shell(ArchitecturePlugin.GUID, ArchitecturePlugin.Log, null, delegate {
            	DogHausQoL.FenceSizes.Again();
            });
        } catch (Exception ex) { Quiet.Once("Architecture: FenceSizes CopyOtherDB", ex); }
    }
}
[HarmonyPatch(typeof(Player), nameof(Player.OnSpawned))]
internal static class Player_OnSpawned_ArchFence {
    private static void Postfix(Player __instance) {
        // Skips every spawned Player except the local one.
        if (__instance != Player.m_localPlayer) { return; }
        try {
            ModSplit.Shell(ArchitecturePlugin.GUID, ArchitecturePlugin.Log, null, delegate {
            	DogHausQoL.FenceSizes.Again();
            });
        } catch (Exception ex) { Quiet.Once("Architecture: FenceSizes OnSpawned", ex); }
    }
}
/// <summary>
/// GrandGates uses the same ordering as the heavy gate: after FineWoodBuildPieces, before
/// piecebalance, at Priority.Last; the order the attributes are written in does not change that.
/// </summary>
[HarmonyPatch(typeof(ZNetScene), nameof(ZNetScene.Awake))]
internal static class ZNetScene_Awake_ArchGrand {
    [HarmonyBefore("doghaus.piecebalance")]
    [HarmonyAfter("blacks7ar.FineWoodBuildPieces")]
    [HarmonyPriority(Priority.Last)]
    private static void Postfix(ZNetScene __instance) {
        try {
            ModSplit.Shell(ArchitecturePlugin.GUID, ArchitecturePlugin.Log, null, delegate {
            	DogHausQoL.GrandGates.Register(__instance);
            });
        } catch (Exception ex) {
            ArchitecturePlugin.Log.LogWarning("Grand gates could not be registered (DogHausTweaks will): " + ex);
        }
    }
}
/// <summary>
/// GrandGates.Again after ObjectDB.Awake.
/// </summary>
[HarmonyPatch(typeof(ObjectDB), nameof(ObjectDB.Awake))]
internal static class ObjectDB_Awake_ArchGrand {
    [HarmonyPriority(Priority.Last)]
    [HarmonyAfter("blacks7ar.FineWoodBuildPieces")]
    private static void Postfix() {
        try {
            ModSplit.Shell(ArchitecturePlugin.GUID, ArchitecturePlugin.Log, null, delegate {
            	DogHausQoL.GrandGates.Again();
            });
        } catch (Exception ex) { Quiet.Once("Architecture: GrandGates ObjectDB.Awake", ex); }
    }
}
/// <summary>
/// GrandGates.Again after ObjectDB.CopyOtherDB.
/// </summary>
[HarmonyPatch(typeof(ObjectDB), nameof(ObjectDB.CopyOtherDB))]
internal static class ObjectDB_CopyOtherDB_ArchGrand {
    [HarmonyPriority(Priority.Last)]
    [HarmonyAfter("blacks7ar.FineWoodBuildPieces")]
    private static void Postfix() {
        try {
            ModSplit.Shell(ArchitecturePlugin.GUID, ArchitecturePlugin.Log, null, delegate {
            	DogHausQoL.GrandGates.Again();
            });
        } catch (Exception ex) { Quiet.Once("Architecture: GrandGates CopyOtherDB", ex); }
    }
}
[HarmonyPatch(typeof(Player), nameof(Player.OnSpawned))]
internal static class Player_OnSpawned_ArchGrand {
    private static void Postfix(Player __instance) {
        // Local-player filter, as in the other spawn hooks.
        if (__instance != Player.m_localPlayer) { return; }
        try {
            ModSplit.Shell(ArchitecturePlugin.GUID, ArchitecturePlugin.Log, null, delegate {
            	DogHausQoL.GrandGates.Again();
            });
        } catch (Exception ex) { Quiet.Once("Architecture: GrandGates OnSpawned", ex); }
    }
}
/// <summary>
/// Beam67 names no other mod in HarmonyAfter; its scene hook is ordered only against piecebalance
/// and by Priority.Last.
/// </summary>
[HarmonyPatch(typeof(ZNetScene), nameof(ZNetScene.Awake))]
internal static class ZNetScene_Awake_ArchBeam67 {
    [HarmonyPriority(Priority.Last)]
    [HarmonyBefore("doghaus.piecebalance")]
    private static void Postfix(ZNetScene __instance) {
        try {
            ModSplit.Shell(ArchitecturePlugin.GUID, ArchitecturePlugin.Log, null, delegate {
            	DogHausQoL.Beam67.Register(__instance);
            });
        } catch (Exception ex) {
            ArchitecturePlugin.Log.LogWarning("Wood Beam 67 could not be registered (DogHausTweaks will): " + ex);
        }
    }
}
/// <summary>
/// The Beam67 Again hooks carry only Priority.Last, with no before or after constraint.
/// </summary>
[HarmonyPatch(typeof(ObjectDB), nameof(ObjectDB.Awake))]
internal static class ObjectDB_Awake_ArchBeam67 {
    [HarmonyPriority(Priority.Last)]
    private static void Postfix() {
        try {
            ModSplit.Shell(ArchitecturePlugin.GUID, ArchitecturePlugin.Log, null, delegate {
            	DogHausQoL.Beam67.Again();
            });
        } catch (Exception ex) { Quiet.Once("Architecture: Beam67 ObjectDB.Awake", ex); }
    }
}
/// <summary>
/// Beam67.Again after ObjectDB.CopyOtherDB.
/// </summary>
[HarmonyPatch(typeof(ObjectDB), nameof(ObjectDB.CopyOtherDB))]
internal static class ObjectDB_CopyOtherDB_ArchBeam67 {
    [HarmonyPriority(Priority.Last)]
    private static void Postfix() {
        try {
            ModSplit.Shell(ArchitecturePlugin.GUID, ArchitecturePlugin.Log, null, delegate {
            	DogHausQoL.Beam67.Again();
            });
        } catch (Exception ex) { Quiet.Once("Architecture: Beam67 CopyOtherDB", ex); }
    }
}
[HarmonyPatch(typeof(Player), nameof(Player.OnSpawned))]
internal static class Player_OnSpawned_ArchBeam67 {
    private static void Postfix(Player __instance) {
        // Local-player filter.
        if (__instance != Player.m_localPlayer) { return; }
        try {
            ModSplit.Shell(ArchitecturePlugin.GUID, ArchitecturePlugin.Log, null, delegate {
            	DogHausQoL.Beam67.Again();
            });
        } catch (Exception ex) { Quiet.Once("Architecture: Beam67 OnSpawned", ex); }
    }
}
/// <summary>
/// Octagon roofs are registered only at ZNetScene.Awake and get no Again hooks; Priority.High runs
/// this postfix ahead of the Priority.Last hooks in this file when no before or after link applies.
/// </summary>
[HarmonyPatch(typeof(ZNetScene), nameof(ZNetScene.Awake))]
internal static class ZNetScene_Awake_ArchOctagon {
    [HarmonyPriority(Priority.High)]
    private static void Postfix(ZNetScene __instance) {
        try {
            ModSplit.Shell(ArchitecturePlugin.GUID, ArchitecturePlugin.Log, null, delegate {
            	DogHausOctagon.OctagonRoofs.Register(__instance);
            });
        } catch (Exception ex) {
            ArchitecturePlugin.Log.LogWarning("Octagon roofs could not be registered (DogHausTweaks will): " + ex);
        }
    }
}
/// <summary>
/// Longhouse pieces use the same single-hook, Priority.High pattern as the octagon roofs.
/// </summary>
[HarmonyPatch(typeof(ZNetScene), nameof(ZNetScene.Awake))]
internal static class ZNetScene_Awake_ArchLonghouse {
    [HarmonyPriority(Priority.High)]
    private static void Postfix(ZNetScene __instance) {
        try {
            ModSplit.Shell(ArchitecturePlugin.GUID, ArchitecturePlugin.Log, null, delegate {
            	DogHausLonghouse.LonghousePieces.Register(__instance);
            });
        } catch (Exception ex) {
            ArchitecturePlugin.Log.LogWarning("Longhouse pieces could not be registered (DogHausTweaks will): " + ex);
        }
    }
}
/// <summary>
/// Arch pieces use the same single-hook, Priority.High pattern; among these three equal-priority
/// postfixes, their order comes from the order they are applied in Awake.
/// </summary>
[HarmonyPatch(typeof(ZNetScene), nameof(ZNetScene.Awake))]
internal static class ZNetScene_Awake_ArchArch {
    [HarmonyPriority(Priority.High)]
    private static void Postfix(ZNetScene __instance) {
        try {
            ModSplit.Shell(ArchitecturePlugin.GUID, ArchitecturePlugin.Log, null, delegate {
            	DogHausArch.ArchPieces.Register(__instance);
            });
        } catch (Exception ex) {
            ArchitecturePlugin.Log.LogWarning("Arch pieces could not be registered (DogHausTweaks will): " + ex);
        }
    }
}

/// <summary>
/// Runs after Hud.SetupPieceInfo has filled the panel for the selected piece and hands the GUID,
/// the Hud and the piece to ModSplit.LabelPiece; this is the only postfix here that is not wrapped
/// in Shell or a try block.
/// </summary>
[HarmonyPatch(typeof(Hud), nameof(Hud.SetupPieceInfo))]
internal static class Hud_SetupPieceInfo_ArchLabel {
    [HarmonyPriority(Priority.Last)]
    private static void Postfix(Hud __instance, Piece piece) {
        DogHausBalance.ModSplit.LabelPiece(
        	ArchitecturePlugin.GUID, __instance, piece);
    }
}

/// <summary>
/// The dependency on TweaksGuid is a hard one with a minimum version, so BepInEx does not load this
/// plugin without DogHausTweaks at TweaksMinVersion or newer; the soft entries only order loading
/// when those plugins are installed.
/// </summary>
[BepInPlugin(GUID, NAME, VERSION)]
[BepInDependency("com.jotunn.jotunn", BepInDependency.DependencyFlags.SoftDependency)]
[BepInDependency("doghaus.qualityoflife", BepInDependency.DependencyFlags.SoftDependency)]
[BepInDependency("balrond.astafaraios.BalrondConstructions", BepInDependency.DependencyFlags.SoftDependency)]
[BepInDependency(TweaksGuid, TweaksMinVersion)]
[BepInDependency("balrond.astafaraios.BalrondFurnitureReborn", BepInDependency.DependencyFlags.SoftDependency)]
[BepInDependency("blacks7ar.FineWoodBuildPieces", BepInDependency.DependencyFlags.SoftDependency)]
public class ArchitecturePlugin : BaseUnityPlugin {
    /// <summary>
    /// Serves as the Harmony ID, the Kill switch key, and the GUID passed to every Shell and
    /// LabelPiece call.
    /// </summary>
    public const string GUID = "doghaus.architecture";
    public const string NAME = "DogHaus Architecture";
    public const string VERSION = "1.0.2";
    /// <summary>
    /// Used only by the hard BepInDependency attribute above.
    /// </summary>
    internal const string TweaksGuid = "doghaus.tweaks";
    internal const string TweaksMinVersion = "2.0.3";

    /// <summary>
    /// Set first thing in Awake, before any patch exists, and read by the Register-failure warnings
    /// and every Shell call.
    /// </summary>
    internal static ManualLogSource Log;

    /// <summary>
    /// Log is assigned before the switch checks, so it is available even when the plugin disables
    /// itself.
    /// </summary>
    private void Awake() {
        Log = Logger;
        // When Kill.Off reports this GUID switched off, the plugin disables itself and applies no
        // patches.
        if (Kill.Off(GUID, Logger)) {
            enabled = false;
            return;
        }
        // A second switch: if doghaus.qualityoflife is off, this plugin also applies no patches,
        // as the warning text says.
        if (Kill.IsOff("doghaus.qualityoflife")) {
            Logger.LogWarning("doghaus.qualityoflife is switched off in DogHausTweaks.disable.txt - DogHaus Architecture stands down with it (no pieces registered).");
            enabled = false;
            return;
        }
        // Patch classes are applied one by one with this Harmony instance rather than all at once,
        // so each class succeeds or fails on its own.
        Harmony harmony = new Harmony(GUID);
        HookReport hooks = new HookReport(Logger, NAME);
        // Among postfixes on one method with equal priority and no before or after link, Harmony
        // runs them in the order they were added, so this list fixes, for example, Octagon then
        // Longhouse then Arch on ZNetScene.Awake.
        Register(harmony, hooks, typeof(ZNetScene_Awake_ArchLadder));
        Register(harmony, hooks, typeof(ObjectDB_Awake_ArchLadder));
        Register(harmony, hooks, typeof(ObjectDB_CopyOtherDB_ArchLadder));
        Register(harmony, hooks, typeof(Player_OnSpawned_ArchLadder));
        Register(harmony, hooks, typeof(ZNetScene_Awake_ArchGate));
        Register(harmony, hooks, typeof(ObjectDB_Awake_ArchGate));
        Register(harmony, hooks, typeof(ObjectDB_CopyOtherDB_ArchGate));
        Register(harmony, hooks, typeof(Player_OnSpawned_ArchGate));
        Register(harmony, hooks, typeof(ZNetScene_Awake_ArchFence));
        Register(harmony, hooks, typeof(ObjectDB_Awake_ArchFence));
        Register(harmony, hooks, typeof(ObjectDB_CopyOtherDB_ArchFence));
        Register(harmony, hooks, typeof(Player_OnSpawned_ArchFence));
        Register(harmony, hooks, typeof(ZNetScene_Awake_ArchGrand));
        Register(harmony, hooks, typeof(ObjectDB_Awake_ArchGrand));
        Register(harmony, hooks, typeof(ObjectDB_CopyOtherDB_ArchGrand));
        Register(harmony, hooks, typeof(Player_OnSpawned_ArchGrand));
        Register(harmony, hooks, typeof(ZNetScene_Awake_ArchBeam67));
        Register(harmony, hooks, typeof(ObjectDB_Awake_ArchBeam67));
        Register(harmony, hooks, typeof(ObjectDB_CopyOtherDB_ArchBeam67));
        Register(harmony, hooks, typeof(Player_OnSpawned_ArchBeam67));
        Register(harmony, hooks, typeof(ZNetScene_Awake_ArchOctagon));
        Register(harmony, hooks, typeof(ZNetScene_Awake_ArchLonghouse));
        Register(harmony, hooks, typeof(ZNetScene_Awake_ArchArch));
        Register(harmony, hooks, typeof(Hud_SetupPieceInfo_ArchLabel));
        // Summary is called only after every Register attempt has finished, so it covers both the
        // applied and the failed hooks.
        hooks.Summary();
        // The load message states which side prints the piece label line, chosen by
        // ModSplit.WmatLoaded.
        Logger.LogInfo(NAME + " " + VERSION + " loaded: registers the DogHaus building pieces (code in DogHausTweaks; label line "
            + (ModSplit.WmatLoaded ? "from WhichModAddedThis" : "printed by this plugin") + ").");
    }

    // One failing hook is reported and does not stop the others.
    private static void Register(Harmony harmony, HookReport hooks, Type patch) {
        // The try around each single Patch call is what lets the remaining Register calls in Awake
        // still run after one throws.
        try {
            hooks.Patch(harmony, patch);
        } catch (Exception ex) {
            // Failed receives both the patch class and the exception from the failed call.
            hooks.Failed(patch, ex);
        }
    }
}
}
