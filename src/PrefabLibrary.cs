/*
 * A singleton holding an inspector-filled list that pairs each PrefabType with a prefab, so
 * prefabs can be looked up by type.
 */
using System.Collections.Generic;
using UnityEngine;

public class PrefabLibrary : Singleton<PrefabLibrary>
{
    public enum PrefabType
    {
        spike,
        idolPoisoner,
        idolTurret,
        moveBlock,
        idolSplitter,
        thicket
    }
    [System.Serializable]
    public struct PrefabData
    {
        public PrefabType type;
        public GameObject prefab;
    }
    /// <summary>
    /// Nothing here keeps types unique, so a type may appear more than once.
    /// </summary>
    public List<PrefabData> prefabList;
    protected override void Awake()
    {
        base.Awake();
        Instance = this;
    }
}
