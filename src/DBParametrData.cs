/*
 * Stores one numbered parameter per row, with float, date, string, int, bool and serialized-object
 * slots. Dates travel as quoted text through SerializedDate. ObjectValue is turned into a string
 * by DBController using the type name kept in ObjectValueType, and Fill later uses that name to
 * rebuild the object. The update and insert query parts inline all values as SQL text.
 */
using System;
using Mono.Data.Sqlite;
using Sqo.Attributes;
using UnityEngine;
using factoryFramework.database;

[Serializable]
public class DBParametrData : DBDataAbstract
{
    [Index] public int paramid;

    public float FloatValue;
    public DateTime DateTimeValue;

    [Text] public string StringValue;

    public int IntValue;
    public bool BoolValue;

    // этот параметр может содержать сериализованные например из модели
    public object ObjectValue;

    [Ignore]
    public string ObjectValueType;

    public DBParametrData()
    {
    }

    public DBParametrData(int paramid, int level = 0)
    {
        this.paramid = paramid;
        this.level = level;
    }

    /// <summary>
    /// Stores the object together with the type name that is later used to serialize and
    /// deserialize it.
    /// </summary>
    public void SetObjectContinedObject(object o, string type)
    {
        if (o == null)
        {
            ObjectValue = null;
            ObjectValueType = null;
        }

        ObjectValue = o;
        ObjectValueType = type;
    }

    public override void Fill(SqliteDataReader reader)
    {
        base.Fill(reader);
        paramid = reader.GetInt32(2);
        FloatValue = reader.GetFloat(3);
        SerializedDate = reader.GetString(4);
        StringValue = reader.GetString(5);
        IntValue = reader.GetInt32(6);
        BoolValue = reader.GetBoolean(7);

        // The type name at ordinal 9 is read first because it is needed to deserialize ordinal 8;
        // an empty type name or empty object text leaves ObjectValue as it was.
        ObjectValueType = reader.GetString(9);
        if (reader[8] == null)
            return;

        if (string.IsNullOrEmpty(ObjectValueType) || string.IsNullOrEmpty(reader.GetString(8)))
            return;

        ObjectValue = DBController.DeserializeObject(reader.GetString(8), Type.GetType(ObjectValueType));
    }

    public override string ReadyToFillParamsStringQueryPart
    {
        get
        {
            return base.ReadyToFillParamsStringQueryPart +
                   "ParamID = {1}, FloatValue = {2}, DateTimeValue = {3}, StringValue = '{4}', IntValue = {5}, BoolValue = {6}, ObjectValue = '{7}',ObjectValueType = '{8}'";
        }
    }

    public override string UpdateParamsStringQueryPart
    {
        get
        {
            // SerializedDate already carries its own quotes, so the template leaves {3} bare. A
            // null object or type writes an empty string between the ObjectValue quotes, which
            // Fill later skips.
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, ReadyToFillParamsStringQueryPart, level,
                paramid,
                FloatValue,
                SerializedDate,
                EscapeSql(StringValue),
                IntValue,
                BoolValue ? 1 : 0,
                ObjectValue == null || ObjectValueType == null
                    ? null
                    : EscapeSql(DBController.SerializeObject(ObjectValue, Type.GetType(ObjectValueType))),
                EscapeSql(ObjectValueType)
            );
        }
    }

    public override string ParamsListStringQueryPart
    {
        get
        {
            return base.ParamsListStringQueryPart +
                   " ParamID, FloatValue, DateTimeValue, StringValue, IntValue, BoolValue, ObjectValue,ObjectValueType";
        }
    }

    public override string ParamsFillListStringQueryPart
    {
        get
        {
            // Here StringValue gets its quotes in code because {3} has none in the template, while
            // ObjectValue and ObjectValueType are quoted by the template.
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, base.ParamsFillListStringQueryPart + "{0}, {1}, {2}, {3}, {4}, {5}, '{6}', '{7}'",
                paramid,
                FloatValue,
                SerializedDate,
                "'" + EscapeSql(StringValue) + "'",
                IntValue,
                BoolValue ? 1 : 0,
                ObjectValue == null || ObjectValueType == null
                    ? null
                    : EscapeSql(DBController.SerializeObject(ObjectValue, Type.GetType(ObjectValueType))), EscapeSql(ObjectValueType));
        }
    }

    private static string EscapeSql(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// The getter wraps the date as a quoted yyyy-MM-dd HH:mm:ss literal in the invariant culture,
    /// which drops fractions of a second. The setter parses text with the invariant culture, and
    /// Fill passes it the stored text without the quotes.
    /// </summary>
    [Ignore]
    public string SerializedDate
    {
        set { DateTimeValue = DateTime.Parse(value, System.Globalization.CultureInfo.InvariantCulture); }

        get { return "'" + DateTimeValue.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture) + "'"; }
    }
}
