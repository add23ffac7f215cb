/*
 * Serializable save shapes: an integer grid point, bag contents as a string array, and two forms
 * of collection progress. The old form keeps shelf states in a dictionary, while the SQLite form
 * keeps them as an array of Guid and state entries that the migration fills from the dictionary.
 */
using System;
using System.Xml.Serialization;

using System.Collections.Generic;

[Serializable]
public class Vector2D
{
    public int x;
    public int y;

    public Vector2D()
    {
    }

    public Vector2D(int x, int y)
    {
        this.x = x;
        this.y = y;
    }
}

[Serializable]
public class DBDataCollection
{
	public string[] CollectionCollected;

    public Dictionary<string, ShelfStates> CollectionsShelftStates;

    public string[] NewItems;

    public string[] oldItems;
}

[Serializable]
public class DBDataSQLiteCollection
{
	public string[] CollectionCollected;
    
    public DBDataSQLiteCollectionEntry[] CollectionsShelftStates;
	
	public string[] NewItems;
	
	public string[] oldItems;
}

[Serializable]
public class DBDataSQLiteCollectionEntry
{
	public string Guid;
	public ShelfStates state;
}

[Serializable]
public class DBBagData
{
    public string[] ItemsInBag;
}
