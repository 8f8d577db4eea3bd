/*
 * Drives the plug-in through the game classes: it starts the plug-in once, builds worlds, and
 * checks hook logging, the disable file, piece registration and re-adding, cost scaling, HUD
 * labels and the handling of failures. The Started fixture is shared by every test, so its start
 * log and first world are produced only once. Output is caught by swapping Console.Out, which
 * together with Harmony's process-wide patches is why tests run one at a time.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using BepInEx;
using BepInEx.Logging;
using DogHausArchitectureMod;
using DogHausBalance;
using HarmonyLib;
using UnityEngine;
using Xunit;

// Harmony's patches, the console and the disable file are shared by the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The plug-in is created once, as the mod loader does; the first world then lacks the ladder's
// source piece.
public class Started {
    public readonly string StartLog, FirstWorldLog;
    public readonly ZNetScene FirstWorld;

    public Started() {
        StartLog = Logged(() => new GameObject("BepInEx_Manager").AddComponent<ArchitecturePlugin>());
        // The ladder's source is removed before the world is activated, so the first world's
        // registration has exactly one family that fails.
        var (main, _, scene) = GameScene.Build();
        scene.m_prefabs.RemoveAll(prefab => prefab.name == "wood_ladder");
        FirstWorldLog = Logged(() => main.SetActive(true));
        FirstWorld = scene;
    }

    public static string Logged(Action action) {
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        // The finally restores the real console even if the action throws; otherwise later output
        // would go into this discarded writer.
        try { action(); } finally { Console.SetOut(console); }
        return log.ToString();
    }
}

public class ArchitectureTests : IClassFixture<Started> {
    private static readonly string DisableFile = Path.Combine(Paths.ConfigPath, "DogHausTweaks.disable.txt");
    private readonly Started started;

    public ArchitectureTests(Started started) { this.started = started; }

    private static (ObjectDB db, ZNetScene scene) World() {
        var (main, db, scene) = GameScene.Build();
        main.SetActive(true);
        return (db, scene);
    }

    private static void Disable(string text) {
        Directory.CreateDirectory(Paths.ConfigPath);
        File.WriteAllText(DisableFile, text);
    }

    [Fact]
    public void Start_applies_every_hook_then_logs_the_summary_and_the_loaded_line() {
        // InRange from 0 to the index of the loaded line requires the summary to be present and to
        // come before that line; a missing loaded line gives -1 and fails the range.
        Assert.Equal(24, started.StartLog.Split('\n').Count(line => line.Contains("DogHaus Architecture: hooked ")));
        int summary = started.StartLog.IndexOf("24 of 24 hooks applied.");
        Assert.InRange(summary, 0, started.StartLog.IndexOf("DogHaus Architecture 1.0.2 loaded"));
    }

    [Theory]
    [InlineData("doghaus.architecture", "doghaus.architecture is switched off")]
    [InlineData("doghaus.qualityoflife", "[Warning: DogHaus Architecture] doghaus.qualityoflife is switched off")]
    public void A_listed_guid_disables_the_plugin_before_any_hook(string guid, string message) {
        // Another guid is listed first to show that any line can match, not just the first one.
        Disable("doghaus.other\n" + guid + "\n");
        try {
            ArchitecturePlugin plugin = null;
            string log = Started.Logged(() => plugin = new GameObject("BepInEx_Manager").AddComponent<ArchitecturePlugin>());
            // The plug-in switches itself off and, per the next checks, applies no hook.
            Assert.False(plugin.enabled);
            Assert.Contains(message, log);
            Assert.DoesNotContain("hooked", log);
        } finally {
            File.Delete(DisableFile);
        }
    }

    [Fact]
    public void The_disable_file_switches_off_whole_guids_only_and_a_missing_one_nothing() {
        // Surrounding spaces are trimmed, but a longer guid does not switch off its prefix, so a
        // match is on the whole line only.
        Disable("  doghaus.architecture  \ndoghaus.qualityoflife.extra\n");
        try {
            Assert.True(Kill.IsOff("doghaus.architecture"));
            Assert.False(Kill.IsOff("doghaus.qualityoflife"));
        } finally {
            File.Delete(DisableFile);
        }
        // Once the file is deleted, nothing counts as switched off.
        Assert.False(Kill.IsOff("doghaus.architecture"));
    }

    [Theory]
    [InlineData("doghaus_wood_ladder_6m", true)]
    [InlineData("doghaus_heavy_gate_wood", true)]
    [InlineData("doghaus_wood_fence_4m", true)]
    [InlineData("doghaus_grand_gate_wood", true)]
    [InlineData("doghaus_wood_beam_67", true)]
    [InlineData("doghaus_octagon_roof_corner", false)]
    [InlineData("doghaus_longhouse_pole_4m", false)]
    [InlineData("doghaus_darkwood_arch_4m", false)]
    public void A_piece_registers_once_per_world_and_only_qol_ones_come_back_after_each_rebuild(string prefab, bool reapplied) {
        var (db, scene) = World();
        GameObject piece = scene.GetPrefab(prefab);
        var hammer = GameScene.Hammer(db).m_pieces;
        Assert.Contains(piece, hammer);
        Player.m_localPlayer = new GameObject("Player").AddComponent<Player>();
        // Each rebuild starts with the piece removed. Spawning a player that is not the local one
        // must not bring it back, while each rebuild restores it only for the families that have
        // Again.
        foreach (Action rebuild in new Action[] { db.Awake, () => db.CopyOtherDB(db), Player.m_localPlayer.OnSpawned }) {
            hammer.Remove(piece);
            new GameObject("Another player").AddComponent<Player>().OnSpawned();
            Assert.DoesNotContain(piece, hammer);
            rebuild();
            Assert.Equal(reapplied, hammer.Contains(piece));
        }
        // A second world gets the same GameObject, because the clones are made once.
        Assert.Same(piece, World().scene.GetPrefab(prefab));
    }

    [Fact]
    public void A_copy_keeps_its_source_as_it_was_and_its_costs_follow_its_size() {
        var (_, scene) = World();
        Piece Cost(string name) => scene.GetPrefab(name).GetComponent<Piece>();
        // The source fence costs 2 (see below), so the 1m copy costs ceil(2 × 0.5) = 1 and the 4m
        // copy costs ceil(2 × 2) = 4.
        Assert.Equal(1, Cost("doghaus_wood_fence_1m").m_resources[0].m_amount);
        Assert.Equal(4, Cost("doghaus_wood_fence_4m").m_resources[0].m_amount);
        Assert.Equal("Wood Fence 4m", Cost("doghaus_wood_fence_4m").m_name);
        Assert.Equal(2, Cost("wood_fence").m_resources[0].m_amount);
        Assert.Equal("(1.0, 1.0, 1.0)", scene.GetPrefab("wood_fence").transform.localScale.ToString());
    }

    [Fact]
    public void The_hud_labels_only_this_plugins_pieces_and_leaves_the_label_to_WhichModAddedThis() {
        var (_, scene) = World();
        // Registered outside a shell, so the piece is not claimed and gets no label.
        new PieceSet(new Variant("wood_pole", "tweaks_pole", "Tweaks Pole", new Vector3(1, 1, 1)))
            .Register(scene); // outside a shell: not claimed
        // Registered inside the shell of another guid, so the plug-in still shows no label for it.
        ModSplit.Shell("doghaus.tweaks", new ManualLogSource("DogHausTweaks"), null,
            () => new PieceSet(new Variant("wood_pole", "tweaks_pole_2", "Tweaks Pole 2", new Vector3(1, 1, 1))).Register(scene));
        Hud hud = new GameObject("Hud").AddComponent<Hud>();
        string Text(string name) {
            hud.SetupPieceInfo(name == null ? null : scene.GetPrefab(name).GetComponent<Piece>());
            return hud.m_pieceDescription;
        }
        Assert.EndsWith("\nMod: DogHaus Architecture", Text("doghaus_darkwood_arch_4m"));
        foreach (string other in new[] { "darkwood_arch", "tweaks_pole", "tweaks_pole_2", null }) {
            Assert.DoesNotContain("Mod:", Text(other));
        }
        // Once an assembly with this name is loaded, the plug-in drops its own label.
        AssemblyBuilder.DefineDynamicAssembly(new AssemblyName("WhichModAddedThis"), AssemblyBuilderAccess.Run);
        Assert.DoesNotContain("Mod:", Text("doghaus_darkwood_arch_4m"));
    }

    [Fact]
    public void A_family_that_cannot_register_warns_and_the_others_still_register() {
        // Only the ladder family fails, once, and the families after it still register into the
        // same world.
        Assert.Contains("[Warning: DogHaus Architecture] Wood Ladder 6m could not be registered (DogHausTweaks will): ", started.FirstWorldLog);
        Assert.Single(started.FirstWorldLog.Split('\n'), line => line.Contains("could not be registered"));
        Assert.Null(started.FirstWorld.GetPrefab("doghaus_wood_ladder_6m"));
        Assert.NotNull(started.FirstWorld.GetPrefab("doghaus_heavy_gate_wood"));
        Assert.NotNull(started.FirstWorld.GetPrefab("doghaus_darkwood_arch_4m"));
    }

    public static class Target {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int Run() => 1;
    }

    /// <summary>
    /// Targets a method Target lacks, so applying this hook fails.
    /// </summary>
    [HarmonyPatch(typeof(Target), "Missing")]
    private static class BadHook {
        private static void Postfix() { }
    }

    [HarmonyPatch(typeof(Target), nameof(Target.Run))]
    private static class GoodHook {
        private static void Postfix(ref int __result) { __result = 2; }
    }

    [Fact]
    public void A_hook_that_cannot_be_applied_is_reported_and_the_rest_still_apply() {
        // The private Register is called by reflection with a Harmony instance, the report and the
        // hook class, in the same way as for the real hooks.
        MethodInfo register = typeof(ArchitecturePlugin).GetMethod("Register", BindingFlags.NonPublic | BindingFlags.Static);
        Harmony harmony = new Harmony("tests");
        HookReport hooks = new HookReport(new ManualLogSource("Tests"), "Tests");
        string log = Started.Logged(() => {
            register.Invoke(null, new object[] { harmony, hooks, typeof(BadHook) });
            register.Invoke(null, new object[] { harmony, hooks, typeof(GoodHook) });
            hooks.Summary();
        });
        Assert.Contains("[Error: Tests] Tests: BadHook could not be applied", log);
        Assert.Contains("Tests: 1 of 2 hooks applied; failed: BadHook", log);
        // Run returning 2 shows that the good hook still applied after the bad one failed.
        Assert.Equal(2, Target.Run());
    }

    [Fact]
    public void A_failed_reapply_is_logged_once_for_each_hook() {
        // Registering a world first gives every family its clones, so each Again gets as far as
        // the hammer lookup.
        World();
        string log = Started.Logged(() => new GameObject("ObjectDB without a hammer").AddComponent<ObjectDB>().Awake());
        string[] failures = log.Split('\n').Where(line => line.Contains("ObjectDB.Awake failed")).ToArray();
        // The ObjectDB has no hammer, so each of the five families with Again fails, and each is
        // logged once.
        Assert.Equal(5, failures.Length);
        Assert.Equal(5, failures.Select(line => line.Substring(0, line.IndexOf(" failed"))).Distinct().Count());
    }
}
