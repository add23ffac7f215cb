/*
 * Adds flag, random-sprite and hole data kept as strings to the block record, plus two hole-edge
 * booleans, with no logic.
 */
using System;
using Mono.Data.Sqlite;
using Sqo.Attributes;
using UnityEngine;

[Serializable]
public class DBDataEmptyBLock : DBDataBlock
{
	public string Flags;
	public string RndSprites;
	public bool HoleEdgeLeft;
	public bool HoleEdgeRight;
	public string Hole;
	public string HolePosition;

	public DBDataEmptyBLock()
	{
	}
}
