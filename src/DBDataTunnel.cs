/*
 * Maps a tunnel element to a DBDataTunnel row holding a position, a class code and an element
 * number. Fill and the query-part properties share one column order, and Class is stored as its
 * integer value. UpdateTable adds a schema check that looks for an old column and, when it finds
 * one, replaces the whole table with the current layout.
 */
using System;
using Mono.Data.Sqlite;
using UnityEngine;
using factoryFramework.database;

[Serializable]
public class DBDataTunnel : DBDataAbstract
{
    /// <summary>
    /// Stored as integers in declaration order: manager is 0 and gate is 1.
    /// </summary>
    public enum TunnelClass
    {
        manager,
        gate,
        
    }
    public float positionX;
    public float positionY;   
    public int NumElement;
    public TunnelClass Class;
    
    public DBDataTunnel() : base(LevelController.currentLevel)
    {
    }       

    public override void Fill(SqliteDataReader reader)
    {
        base.Fill(reader);        
        positionX = reader.GetFloat(2);
        positionY = reader.GetFloat(3);
        // A stored integer outside the enum's values still casts without error and gives an
        // unnamed TunnelClass value.
        Class = (TunnelClass)reader.GetInt32(4);
        NumElement = reader.GetInt32(5);
    }

    public override string ReadyToFillParamsStringQueryPart
    {
        get
        {
            return base.ReadyToFillParamsStringQueryPart +
                   "PositionX = {1}, PositionY = {2}, Class = {3}, NumElement = '{4}'";
        }
    }


    public override string UpdateParamsStringQueryPart
    {
        get
        {
            // (int)Class turns the enum into its stored number; for example, gate becomes 1.
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, ReadyToFillParamsStringQueryPart, level,
                positionX,
                positionY, (int) Class, NumElement);
        }
    }


    public override string ParamsListStringQueryPart
    {
        get
        {
            return base.ParamsListStringQueryPart + " PositionX, PositionY, Class, NumElement";
        }
    }

    public override string ParamsFillListStringQueryPart
    {
        get
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, base.ParamsFillListStringQueryPart + "{0}, {1}, {2}, {3}",
                positionX,
                positionY, (int)Class, NumElement);
        }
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
            using (var cmd = SQLiteController.dbcon.CreateCommand())
            {
                cmd.CommandText = "pragma table_info(DBDataTunnel)";
                cmd.Prepare();
                var reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    // The presence of this column marks the older table layout that Update1
                    // replaces.
                    if (reader.GetString(1) == "ByedTypes")
                    {
                        findcolumn = true;
                    }
                }

                if (findcolumn)
                {
                    Update1();
                }
                reader.Dispose();
            }
        }
        catch (Exception e)
        {
            // Failures are logged rather than thrown, so UpdateTable returns normally even when
            // the check or the migration fails.
            Debug.LogError(e);
        }
    }

    /// <summary>
    /// Drops the table, which discards every stored tunnel row, and then recreates it. The drop
    /// must come first, because CREATE TABLE IF NOT EXISTS does nothing while the old table still
    /// exists.
    /// </summary>
    private void Update1()
    {
        using (var cmd1 = SQLiteController.dbcon.CreateCommand())
        {
            cmd1.CommandText =
                "drop table [DBDataTunnel];";
            cmd1.Prepare();
            cmd1.ExecuteScalar();
        }

        using (var cmd1 = SQLiteController.dbcon.CreateCommand())
        {
            cmd1.CommandText =
                "CREATE TABLE IF NOT EXISTS [DBDataTunnel] ([OID] INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,[Level] INTEGER NULL,[PositionX] FLOAT NULL,[PositionY] FLOAT NULL,[Class] INTEGER NULL,[NumElement] INTEGER NULL);";
            cmd1.Prepare();
            cmd1.ExecuteScalar();
        }
    }
}
