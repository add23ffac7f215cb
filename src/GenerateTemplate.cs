/*
 * The hand-made layout a pre-created location is generated from: what the new map holds in which
 * cell. Each entry names a prefab (a round or square stone, a box, or an object that places itself,
 * ICanBeInTemplate, with its spawn parameters) and the cell (x, and the depth counted down from 0).
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GenerateTemplate : MonoBehaviour
{
    [Serializable]
    public class Entry
    {
        public GameObject prefab;
        public int x;
        public int depth;
        public List<KeyValuePairSer> spawnParams = new List<KeyValuePairSer>();
    }

    public List<Entry> entries = new List<Entry>();
}
