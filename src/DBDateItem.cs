/*
 * Maps a world item to a row holding a position, a Guid string, an ItemsTypes code, an
 * ItemBehaviour.ItemState code and a count. Fill and the query-part properties share one column
 * order starting at ordinal 2, and both enums are stored as their integer values.
 */
using Mono.Data.Sqlite;
using System;
using factoryFramework.database;

[Serializable]
public class DBDateItem : DBDataAbstract
{
    public float PositionX;
    public float PositionY;
    public string Guid;
    public ItemsTypes ItemType;
    public ItemBehaviour.ItemState State;
    public int Count;


    public DBDateItem()
    {
    }

    public override void Fill(SqliteDataReader reader)
    {
        base.Fill(reader);

        PositionX = reader.GetFloat(2);
        PositionY = reader.GetFloat(3);
        Guid = reader.GetString(4);
        // Both enum casts accept any stored integer without checking that it names a defined
        // member.
        ItemType = (ItemsTypes) reader.GetInt32(5);
        State = (ItemBehaviour.ItemState) reader.GetInt32(6);
        Count = reader.GetInt32(7);
    }

    public override string ReadyToFillParamsStringQueryPart
    {
        get
        {
            return base.ReadyToFillParamsStringQueryPart +
                   "PositionX = {1}, PositionY = {2}, Guid = '{3}', ItemType = {4}, State = {5}, Count = {6}";
        }
    }


    public override string UpdateParamsStringQueryPart
    {
        get
        {
            // Level fills {0}, so the fields fill {1} to {6}; the invariant culture keeps the
            // float positions written with a dot.
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, ReadyToFillParamsStringQueryPart, level,
                PositionX,
                PositionY,
                EscapeSql(Guid),
                (int) ItemType,
                (int) State,
                Count);
        }
    }


    public override string ParamsListStringQueryPart
    {
        get
        {
            return base.ParamsListStringQueryPart + " PositionX, PositionY, Guid, ItemType, State, Count";
        }
    }

    public override string ParamsFillListStringQueryPart
    {
        get
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, base.ParamsFillListStringQueryPart + "{0},{1},'{2}',{3}, {4}, {5}",
                PositionX,
                PositionY,
                EscapeSql(Guid),
                (int) ItemType,
                (int) State,
                Count);
        }
    }

    /// <summary>
    /// Only Guid passes through here; any quote in it is doubled, and null gives an empty quoted
    /// literal.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }
}
