/*
 * Block record subtype that adds no fields or behaviour to its base.
 */
using System;
using Mono.Data.Sqlite;
using Sqo.Attributes;
using UnityEngine;

[Serializable]
public class DBDataFilledBlock : DBDataBlock
{
    public DBDataFilledBlock()
    {
    }
}
