/*
 * Serializable block record that holds a grid position and dig, floor-fall and thicket flags, and
 * overrides nothing from its base class.
 */
using System;
using Mono.Data.Sqlite;
using Sqo.Attributes;
using UnityEngine;
using factoryFramework.database;

[Serializable]
public class DBDataBlock : DBDataAbstract
{
	public bool IsDigable;
	public int PositionX;
	public int PositionY;	
    public bool IsFloorFall;
    public bool IsThicket;

	public DBDataBlock()
    {
	}
}
