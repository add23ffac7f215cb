/*
 * Maps one stone to a row of the DBDataStone table. Fill reads a row back into the fields, and the
 * four query-part properties build the column list and the SQL value text for inserts and updates.
 * Values are inlined as text, so floats go through the invariant culture and strings go through
 * EscapeSql. UpdateTable runs the base table step and then CheckUpdate1, which reads the table's
 * columns and adds the two admin flag columns when they are missing.
 */
using System;
using Mono.Data.Sqlite;
using UnityEngine;
using factoryFramework.database;

[Serializable]
public class DBDataStone : DBDataAbstract
{
    public float PositionX;
    public float PositionY;
    public bool Circle;
    public string Sprite;
    public bool IsAdmin;
    public bool IsUnDestroy;
    public bool IsFullUndigableAdmin;

    public DBDataStone() : base(LevelController.currentLevel)
    {
    }

    public override void Fill(SqliteDataReader reader)
    {
        base.Fill(reader);
        PositionX = reader.GetFloat(2);
        PositionY = reader.GetFloat(3);
        Circle = reader.GetBoolean(4);
        Sprite = reader.GetString(5);
        IsAdmin = reader.GetBoolean(6);

        // Columns 7 and 8 are added later by ALTER TABLE as nullable, so older rows hold NULL
        // there; the guard keeps the field at false instead of calling GetBoolean on NULL.
        if (reader.GetValue(7) != DBNull.Value)
        {
            IsFullUndigableAdmin = reader.GetBoolean(7);
        }

        if (reader.GetValue(8) != DBNull.Value)
        {
            IsUnDestroy = reader.GetBoolean(8);
        }
    }

    public override string ReadyToFillParamsStringQueryPart
    {
        get
        {
            // Placeholder {0} is filled with level in UpdateParamsStringQueryPart, so this class's
            // own values start at {1}.
            return base.ReadyToFillParamsStringQueryPart +
                   @"PositionX = {1}, PositionY = {2}, Circle = {3}, Sprite = '{4}', IsAdmin = {5}, IsFullUndigableAdmin = {6}, IsUnDestroy = {7}";
        }
    }


    public override string UpdateParamsStringQueryPart
    {
        get
        {
            // Booleans are written as 1 or 0, and the invariant culture stops a float such as 1.5
            // from being rendered as 1,5, which would put a stray comma into the SQL.
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, ReadyToFillParamsStringQueryPart, level,
                PositionX,
                PositionY,
                Circle ? 1 : 0,
                EscapeSql(Sprite),
                IsAdmin ? 1 : 0,
                IsFullUndigableAdmin ? 1 : 0,
                IsUnDestroy ? 1 : 0
            );
        }
    }


    public override string ParamsListStringQueryPart
    {
        get
        {
            return base.ParamsListStringQueryPart +
                   " PositionX, PositionY, Circle, Sprite, IsAdmin,IsFullUndigableAdmin, IsUnDestroy";
        }
    }

    public override string ParamsFillListStringQueryPart
    {
        get
        {
            // Level is not passed here, so the class's values are numbered from {0}; Sprite is
            // already quoted in the template.
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, base.ParamsFillListStringQueryPart + "{0}, {1}, {2}, '{3}', {4}, {5}, {6}",
                PositionX,
                PositionY,
                Circle ? 1 : 0,
                EscapeSql(Sprite),
                IsAdmin ? 1 : 0,
                IsFullUndigableAdmin ? 1 : 0,
                IsUnDestroy ? 1 : 0);
        }
    }

    /// <summary>
    /// Doubles each single quote, so a sprite name like a'b becomes a''b inside the quoted SQL
    /// literal; null stays null and formats as an empty string.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    public override void UpdateTable()
    {
        base.UpdateTable();
        CheckUpdate1();
    }


    private void CheckUpdate1()
    {
        try
        {
            Singleton<SQLiteController>.Instance.CheckandOpenCon();

            var findcolumn = false;

            var findcolumn1_1 = false;

            using (var cmd1 = SQLiteController.dbcon.CreateCommand())
            {
                cmd1.CommandText = "pragma table_info(DBDataStone)";
                cmd1.Prepare();
                var reader = cmd1.ExecuteReader();
                while (reader.Read())
                {
                    if (reader.GetString(1) == "IsFullUndigableAdmin")
                    {
                        findcolumn = true;
                    }

                    if (reader.GetString(1) == "isUnDestroy")
                    {
                        findcolumn1_1 = true;
                    }
                }

                if (!findcolumn)
                {
                    Update1();
                }

                if (!findcolumn1_1)
                {
                    Update1_1();
                }

                reader.Dispose();
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
    }

    private void Update1()
    {
        using (var cmd1 = SQLiteController.dbcon.CreateCommand())
        {
            cmd1.CommandText =
                "alter table DBDataStone add column [IsFullUndigableAdmin] BOOLEAN NULL";
            cmd1.Prepare();
            cmd1.ExecuteReader();
        }
    }

    private void Update1_1()
    {
        using (var cmd1 = SQLiteController.dbcon.CreateCommand())
        {
            cmd1.CommandText =
                "alter table DBDataStone add column [isUnDestroy] BOOLEAN NULL";
            cmd1.Prepare();
            cmd1.ExecuteReader();
        }
    }
}
