/*
 * Holds three string arrays for portal parts. It has no Fill or query overrides, so the inherited
 * members read and write only OID and level.
 */
using System;
using Mono.Data.Sqlite;
using Sqo;
using UnityEngine;

namespace factoryFramework.database
{
    /// <summary>
    /// Use to save your data classes
    /// </summary>
    [Serializable]
    public class DBDataPortal : DBDataAbstract
    {
        public DBDataPortal () : base (LevelController.currentLevel) { }

        public string[] COLLECTED_PARTS_PARAM_ID;

        public string[] PARTS_IN_BAG_PARAM_ID;

        public string[] CREATED_PARTS_PARAM_ID;
    }
}
