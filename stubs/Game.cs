// Stand-in for the game's own classes that the plug-in hooks and DogHausTweaks reads: only what
// is called, with no game behind it. Each hooked method is NoInlining so that Harmony's postfixes
// always run.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class ZNetScene : MonoBehaviour {
    public List<GameObject> m_prefabs = new List<GameObject>();
    public Dictionary<int, GameObject> m_namedPrefabs = new Dictionary<int, GameObject>();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Awake() {
        foreach (GameObject prefab in m_prefabs) {
            m_namedPrefabs[prefab.name.GetStableHashCode()] = prefab;
        }
    }

    public GameObject GetPrefab(string name) {
        m_namedPrefabs.TryGetValue(name.GetStableHashCode(), out GameObject prefab);
        return prefab;
    }
}

public class ObjectDB : MonoBehaviour {
    public static ObjectDB instance;
    public List<GameObject> m_items = new List<GameObject>();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Awake() { instance = this; }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void CopyOtherDB(ObjectDB other) { m_items = new List<GameObject>(other.m_items); }

    public GameObject GetItemPrefab(string name) => m_items.Find(item => item.name == name);
}

public class Player : MonoBehaviour {
    public static Player m_localPlayer;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnSpawned() { }
}

public class Hud : MonoBehaviour {
    public string m_pieceDescription;

    /// <summary>
    /// The game's Hud writes piece info into UI text elements, while this stub only joins the name
    /// and description into a string field and gives an empty string for a null piece.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetupPieceInfo(Piece piece) {
        m_pieceDescription = piece == null ? "" : piece.m_name + "\n" + piece.m_description;
    }
}

public class Piece : MonoBehaviour {
    public class Requirement {
        public ItemDrop m_resItem;
        public int m_amount;
    }

    public string m_name;
    public string m_description;
    public Requirement[] m_resources = new Requirement[0];
}

public class ItemDrop : MonoBehaviour {
    public class ItemData {
        public class SharedData {
            public PieceTable m_buildPieces;
        }

        public SharedData m_shared = new SharedData();
    }

    public ItemData m_itemData = new ItemData();
}

public class PieceTable {
    public List<GameObject> m_pieces = new List<GameObject>();
}

public static class StringExtensionMethods {
    // A hash that stays the same from run to run, unlike string.GetHashCode.
    public static int GetStableHashCode(this string str) {
        unchecked {
            int hash = 5381;
            foreach (char c in str) { hash = hash * 33 ^ c; }
            return hash;
        }
    }
}
