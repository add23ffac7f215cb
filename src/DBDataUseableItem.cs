/*
 * Maps a usable item to a row holding a position, a Guid string, a UseableItemsTypes code, and one
 * bool and one int value. Fill reads the columns from ordinal 2 on, in the order that
 * ParamsListStringQueryPart lists them. The update and insert parts inline the same values as SQL
 * text, using the invariant culture for floats.
 */
using Mono.Data.Sqlite;

using System;
using factoryFramework.database;

[Serializable]
public class DBDataUseableItem : DBDataAbstract
{
    public float PositionX;
    public float PositionY;
    public String Guid;
    public UseableItemsTypes Type;
    public bool BoolValue;
    public int IntValue;

    public DBDataUseableItem()
    {
    }

    /// <summary>
    /// Stores level in the inherited field after the base parameterless constructor runs.
    /// </summary>
    public DBDataUseableItem(int level) : base()
    {
        this.level = level;
    }  

    public override void Fill(SqliteDataReader reader)
    {
        base.Fill(reader);
        PositionX = reader.GetFloat(2);
        PositionY = reader.GetFloat(3);
        Guid = reader.GetString(4);
        Type = (UseableItemsTypes)reader.GetInt32(5);
        // BoolValue is read as an integer: only 1 maps to true, so any other number, such as 2,
        // reads as false.
        BoolValue = reader.GetInt32(6) == 1;
        IntValue = reader.GetInt32(7);
    }   

    public override string ReadyToFillParamsStringQueryPart
    {
        get
        {
            return base.ReadyToFillParamsStringQueryPart +
                   "PositionX = {1}, PositionY = {2}, Guid = '{3}', Type = {4}, BoolValue = {5}, IntValue = {6}";
        }
    }


    public override string UpdateParamsStringQueryPart
    {
        get
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, ReadyToFillParamsStringQueryPart, level,
                PositionX,
                PositionY,
                EscapeSql(Guid),
                 (int)Type,
                 BoolValue ? 1 : 0,
                 IntValue);
        }
    }


    public override string ParamsListStringQueryPart
    {
        get
        {
            return base.ParamsListStringQueryPart + " PositionX, PositionY, Guid, Type, BoolValue, IntValue";
        }
    }

    public override string ParamsFillListStringQueryPart
    {
        get
        {
            // Guid is quoted in the template, and EscapeSql doubles any quote inside it.
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, base.ParamsFillListStringQueryPart + "{0}, {1}, '{2}', {3}, {4}, {5}",
                PositionX,
                PositionY,
                EscapeSql(Guid),
                 (int)Type,
                 BoolValue ? 1 : 0,
                 IntValue);
        }
    }

    private static string EscapeSql(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }
}
