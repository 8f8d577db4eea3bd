/*
 * Clones existing build pieces into resized or turned copies and registers them with each world's
 * ZNetScene and with the hammer's piece list. Each family class holds one static PieceSet of
 * Variant records, and its Register forwards to PieceSet.Register for every new scene. The first
 * Register builds the clones and keeps them, and later scenes get the very same GameObjects. Again
 * only re-adds those kept clones to the hammer, so it does nothing until a Register has succeeded.
 * Each clone's resource costs are scaled by the product of its scale axes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DogHausBalance {

/// <summary>
/// One new piece: a copy of a game piece that keeps its art and differs only in its name, its
/// size and its angle. Its costs follow its size.
/// </summary>
public class Variant {
    /// <summary>
    /// Source is the prefab name looked up in the scene to clone, Prefab becomes the clone's
    /// GameObject name and lookup key, and Name becomes the piece's shown m_name. Turn replaces the
    /// source's local angles outright, so leaving it out gives a zero rotation.
    /// </summary>
    public Variant(string source, string prefab, string name, Vector3 scale, Vector3 turn = default) {
        Source = source;
        Prefab = prefab;
        Name = name;
        Scale = scale;
        Turn = turn;
    }

    public string Source { get; }
    public string Prefab { get; }
    public string Name { get; }
    public Vector3 Scale { get; }
    public Vector3 Turn { get; }
}

/// <summary>
/// The cloning routine that every piece family shares: the prefabs are made once, from the
/// pieces found in the first ZNetScene, and added again to each later one without copies.
/// </summary>
public class PieceSet {
    private readonly Variant[] variants;
    /// <summary>
    /// Stays null until the first Register builds every variant; afterwards it holds the one shared
    /// set of clones.
    /// </summary>
    private List<GameObject> made;

    public PieceSet(params Variant[] variants) { this.variants = variants; }

    public void Register(ZNetScene scene) {
        // ToList forces every Make to run here, once; a lazy Select would instantiate new clones
        // each time it was enumerated. If any variant's source is missing, Make throws before the
        // assignment, so made stays null, none of this set is added, and the next scene's Register
        // tries again.
        made ??= variants.Select(variant => Make(scene, variant)).ToList();
        foreach (GameObject prefab in made) {
            // The Contains check and the indexer assignment below make a repeated Register for the
            // same scene add nothing twice.
            if (!scene.m_prefabs.Contains(prefab)) { scene.m_prefabs.Add(prefab); }
            scene.m_namedPrefabs[prefab.name.GetStableHashCode()] = prefab;
            ModSplit.Claim(prefab.GetComponent<Piece>());
        }
        // Runs on every Register, so the hammer gets the clones in the same step as the scene.
        Again();
    }

    // Puts the pieces back on the current ObjectDB's hammer where they are missing.
    public void Again() {
        if (made == null) { return; }
        // If the current ObjectDB has no "Hammer" item, GetItemPrefab gives null and this chain
        // throws, leaving the caller to handle it.
        List<GameObject> pieces = ObjectDB.instance.GetItemPrefab("Hammer").GetComponent<ItemDrop>().m_itemData.m_shared.m_buildPieces.m_pieces;
        // Only clones not already listed are added, so repeated calls never duplicate an entry.
        pieces.AddRange(made.Where(prefab => !pieces.Contains(prefab)));
    }

    private static GameObject Make(ZNetScene scene, Variant variant) {
        GameObject source = scene.GetPrefab(variant.Source)
            ?? throw new InvalidOperationException("source piece " + variant.Source + " is missing");
        // Instantiate copies the whole source object, so the edits below leave the source piece as
        // it was. Unity names the copy with a "(Clone)" suffix, which the next line replaces so
        // that the name's hash matches the Prefab name.
        GameObject prefab = Object.Instantiate(source);
        prefab.name = variant.Prefab;
        // Sets the scale absolutely rather than multiplying the source's own scale.
        prefab.transform.localScale = variant.Scale;
        prefab.transform.localEulerAngles = variant.Turn;
        Piece piece = prefab.GetComponent<Piece>();
        piece.m_name = variant.Name;
        // The volume factor: (2, 1, 1) gives 2, (0.5, 1, 1) gives 0.5 and (2, 2, 1) gives 4.
        float size = variant.Scale.x * variant.Scale.y * variant.Scale.z;
        // Builds new Requirement objects instead of editing the shared ones, so the source's costs
        // stay untouched. Each amount is rounded up and kept at least 1: a cost of 2 at size 0.5
        // gives 1, at size 2 gives 4, and a cost of 3 at size 0.5 gives ceil(1.5) = 2.
        piece.m_resources = piece.m_resources.Select(cost => new Piece.Requirement {
            m_resItem = cost.m_resItem,
            m_amount = Math.Max(1, (int)Math.Ceiling(cost.m_amount * size)),
        }).ToArray();
        return prefab;
    }
}
}

namespace DogHausQoL {
using DogHausBalance;

public static class LadderSix {
    private static readonly PieceSet Set = new PieceSet(
        new Variant("wood_ladder", "doghaus_wood_ladder_6m", "Wood Ladder 6m", new Vector3(1, 2, 1)));

    public static void Register(ZNetScene scene) { Set.Register(scene); }
    public static void Again() { Set.Again(); }
}

public static class HeavyGateWood {
    private static readonly PieceSet Set = new PieceSet(
        new Variant("wood_gate", "doghaus_heavy_gate_wood", "Heavy Wood Gate", new Vector3(1, 1, 2)));

    public static void Register(ZNetScene scene) { Set.Register(scene); }
    public static void Again() { Set.Again(); }
}

/// <summary>
/// Both variants clone the same source separately, each with its own size and cost.
/// </summary>
public static class FenceSizes {
    private static readonly PieceSet Set = new PieceSet(
        new Variant("wood_fence", "doghaus_wood_fence_1m", "Wood Fence 1m", new Vector3(0.5f, 1, 1)),
        new Variant("wood_fence", "doghaus_wood_fence_4m", "Wood Fence 4m", new Vector3(2, 1, 1)));

    public static void Register(ZNetScene scene) { Set.Register(scene); }
    public static void Again() { Set.Again(); }
}

public static class GrandGates {
    private static readonly PieceSet Set = new PieceSet(
        new Variant("wood_gate", "doghaus_grand_gate_wood", "Grand Wood Gate", new Vector3(2, 2, 1)),
        new Variant("iron_grate", "doghaus_grand_gate_iron", "Grand Iron Gate", new Vector3(2, 2, 1)));

    public static void Register(ZNetScene scene) { Set.Register(scene); }
    public static void Again() { Set.Again(); }
}

/// <summary>
/// The clone keeps the 45 beam's art, turned 22 degrees about z.
/// </summary>
public static class Beam67 {
    private static readonly PieceSet Set = new PieceSet(
        new Variant("wood_beam_45", "doghaus_wood_beam_67", "Wood Beam 67", new Vector3(1, 1, 1), new Vector3(0, 0, 22)));

    public static void Register(ZNetScene scene) { Set.Register(scene); }
    public static void Again() { Set.Again(); }
}
}

namespace DogHausOctagon {
using DogHausBalance;

/// <summary>
/// Has no Again, unlike the families above, so its piece reaches the hammer when a scene registers
/// it but is not re-added after the ObjectDB is rebuilt.
/// </summary>
public static class OctagonRoofs {
    private static readonly PieceSet Set = new PieceSet(
        new Variant("wood_roof_ocorner", "doghaus_octagon_roof_corner", "Octagon Roof Corner 45", new Vector3(1, 1, 1), new Vector3(0, 45, 0)));

    public static void Register(ZNetScene scene) { Set.Register(scene); }
}
}

namespace DogHausLonghouse {
using DogHausBalance;

/// <summary>
/// Like OctagonRoofs, this family only registers per scene and is not re-added to a rebuilt hammer.
/// </summary>
public static class LonghousePieces {
    private static readonly PieceSet Set = new PieceSet(
        new Variant("wood_pole", "doghaus_longhouse_pole_4m", "Longhouse Pole 4m", new Vector3(1, 2, 1)),
        new Variant("wood_beam", "doghaus_longhouse_beam_4m", "Longhouse Beam 4m", new Vector3(2, 1, 1)));

    public static void Register(ZNetScene scene) { Set.Register(scene); }
}
}

namespace DogHausArch {
using DogHausBalance;

public static class ArchPieces {
    private static readonly PieceSet Set = new PieceSet(
        new Variant("darkwood_arch", "doghaus_darkwood_arch_4m", "Darkwood Arch 4m", new Vector3(2, 1, 1)));

    public static void Register(ZNetScene scene) { Set.Register(scene); }
}
}
