// Does the part of the mod loader and the game: builds a small scene, creates the plug-in as the
// loader does, runs the game's start-up calls and prints what ends up on the hammer.
using System;
using System.Linq;
using DogHausArchitectureMod;
using UnityEngine;

public static class GameScene {
    // A scene with the game's own source pieces, the hammer that builds them and the items that
    // their costs name. ObjectDB and ZNetScene wait, inactive, for SetActive(true) to wake them.
    public static (GameObject main, ObjectDB db, ZNetScene scene) Build() {
        GameObject main = new GameObject("_GameMain");
        main.SetActive(false);
        ObjectDB db = main.AddComponent<ObjectDB>();
        ZNetScene scene = main.AddComponent<ZNetScene>();
        ItemDrop wood = Item(db, "Wood"), iron = Item(db, "Iron");
        PieceTable table = Item(db, "Hammer").m_itemData.m_shared.m_buildPieces = new PieceTable();
        (string prefab, string name, ItemDrop item, int amount)[] pieces = {
            ("wood_ladder", "Wood ladder", wood, 3), ("wood_gate", "Wood gate", wood, 6),
            ("wood_fence", "Wood fence", wood, 2), ("iron_grate", "Iron gate", iron, 4),
            ("wood_beam_45", "Wood beam 45", wood, 2), ("wood_roof_ocorner", "Wood roof outer corner", wood, 2),
            ("wood_pole", "Wood pole", wood, 1), ("wood_beam", "Wood beam", wood, 2), ("darkwood_arch", "Darkwood arch", wood, 2),
        };
        foreach (var (prefab, name, item, amount) in pieces) {
            Piece piece = new GameObject(prefab).AddComponent<Piece>();
            piece.m_name = name;
            piece.m_description = "One of the game's own pieces.";
            piece.m_resources = new[] { new Piece.Requirement { m_resItem = item, m_amount = amount } };
            table.m_pieces.Add(piece.gameObject);
        }
        scene.m_prefabs.AddRange(db.m_items.Concat(table.m_pieces));
        return (main, db, scene);
    }

    private static ItemDrop Item(ObjectDB db, string name) {
        ItemDrop item = new GameObject(name).AddComponent<ItemDrop>();
        db.m_items.Add(item.gameObject);
        return item;
    }

    public static PieceTable Hammer(ObjectDB db) => db.GetItemPrefab("Hammer").GetComponent<ItemDrop>().m_itemData.m_shared.m_buildPieces;
}

public static class Program {
    public static void Main() {
        var (main, db, scene) = GameScene.Build();
        new GameObject("BepInEx_Manager").AddComponent<ArchitecturePlugin>();
        main.SetActive(true); // ObjectDB.Awake, then ZNetScene.Awake
        db.CopyOtherDB(db); // the main menu's ObjectDB holds the same item prefabs
        Player.m_localPlayer = new GameObject("Player").AddComponent<Player>();
        Player.m_localPlayer.OnSpawned();

        Console.WriteLine("On the hammer:");
        foreach (GameObject prefab in GameScene.Hammer(db).m_pieces) {
            Piece piece = prefab.GetComponent<Piece>();
            string costs = string.Join(", ", piece.m_resources.Select(cost => cost.m_amount + " " + cost.m_resItem.gameObject.name));
            Console.WriteLine($"  {prefab.name,-28} {piece.m_name,-24} size {prefab.transform.localScale} angle {prefab.transform.localEulerAngles}  costs {costs}");
        }
        Hud hud = new GameObject("Hud").AddComponent<Hud>();
        foreach (string name in new[] { "doghaus_wood_ladder_6m", "wood_ladder" }) {
            hud.SetupPieceInfo(scene.GetPrefab(name)?.GetComponent<Piece>());
            Console.WriteLine("Hud, " + name + ":\n" + hud.m_pieceDescription);
        }
    }
}
