/*
 * Maps one grid block to a DBDataUBlock row holding an integer position, diggability, a BlockType
 * code, flag and random-sprite strings, and a floor-fall flag. Fill reads the columns back in the
 * order that ParamsListStringQueryPart lists them, and the other query parts inline the values as
 * SQL text with strings escaped. UpdateTable then checks for the IsFloorFall column and adds it
 * with ALTER TABLE when it is missing.
 */
using System;
using Mono.Data.Sqlite;
using UnityEngine;
using factoryFramework.database;

[Serializable]
public class DBDataUBlock : DBDataAbstract
{
    public int PositionX;
    public int PositionY;
    public bool IsDigable;
    public BlockType BlockType;    
    public string Flags;
    public string RndSprites;
    public bool IsFloorFall;

    /// <summary>
    /// Stores the given level in the inherited field; the parameterless constructor below does not
    /// set it.
    /// </summary>
    public DBDataUBlock(int level)
    {
        this.level = level;
    }

    public DBDataUBlock()
    {
    }
    

    public override void Fill(SqliteDataReader reader)
    {
        base.Fill(reader);        
        PositionX = reader.GetInt32(2);
        PositionY = reader.GetInt32(3);
        IsDigable = reader.GetBoolean(4);
        BlockType = (BlockType)reader.GetInt32(5);
        Flags = reader.GetString(6);
        RndSprites = reader.GetString(7);

        // IsFloorFall is added later by ALTER TABLE, so rows that existed before it hold NULL
        // there and keep the field false.
        if (reader.GetValue(8) != DBNull.Value)
        {
            IsFloorFall = reader.GetBoolean(8);
        }
    }

    public override string ReadyToFillParamsStringQueryPart
    {
        get
        {
            return base.ReadyToFillParamsStringQueryPart +
                   "PositionX = {1}, PositionY = {2}, IsDigable ={3}, BlockType = {4}, Flags = '{5}', RndSprites = '{6}', IsFloorFall = {7}";
        }
    }


    public override string UpdateParamsStringQueryPart
    {
        get
        {
            // No culture is passed here. Every argument is an integer or a string, and booleans
            // and BlockType are converted to numbers first; for example, true becomes 1.
            return string.Format(ReadyToFillParamsStringQueryPart, level,
                PositionX,
                PositionY,                
                IsDigable ? 1 : 0, (int)BlockType,
                EscapeSql(Flags), EscapeSql(RndSprites), IsFloorFall ? 1 : 0
            );
        }
    }


    public override string ParamsListStringQueryPart
    {
        get
        {
            return base.ParamsListStringQueryPart + " PositionX, PositionY, IsDigable, BlockType, Flags, RndSprites, IsFloorFall";
        }
    }

    public override string ParamsFillListStringQueryPart
    {
        get
        {
            return string.Format(base.ParamsFillListStringQueryPart + "{0}, {1}, {2}, {3}, '{4}', '{5}', {6}",
                PositionX,
                PositionY, IsDigable ? 1 : 0, (int)BlockType,
                EscapeSql(Flags),
                EscapeSql(RndSprites), IsFloorFall ? 1 : 0);
        }
    }

    /// <summary>
    /// Doubles single quotes so that Flags and RndSprites stay inside their quoted literals; null
    /// formats as an empty string, giving ''.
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

            bool findcolumn = false;


            using (var cmd1 = SQLiteController.dbcon.CreateCommand())
            {
                cmd1.CommandText = "pragma table_info(DBDataUBlock)";
                cmd1.Prepare();
                var reader = cmd1.ExecuteReader();
                while (reader.Read())
                {
                    if (reader.GetString(1) == "IsFloorFall")
                    {
                        findcolumn = true;
                    }
                }

                if (!findcolumn)
                {
                    Update1();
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
                "alter table DBDataUBlock add column [IsFloorFall] BOOLEAN";
            cmd1.Prepare();
            cmd1.ExecuteReader();
        }
    }
}
