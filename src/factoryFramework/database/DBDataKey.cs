/*
 * Stores a key's position and GUID. Fill reads PositionX, PositionY and Guid from columns 2 to 4
 * after the base class has read OID and level. The string properties produce the update SET clause
 * and the insert column and value lists in that order, quoting the GUID.
 */
using UnityEngine;
using System;
using Sqo;
using Mono.Data.Sqlite;
using System.Data;


namespace factoryFramework.database
{
    /// <summary>
    /// Use to save your data classes
    /// </summary>
    [Serializable]
    public class DBDataKey : DBDataAbstract
    {
        /// <summary>
        /// En: Stored PositionX
        /// <summary>
        public float PositionX;

        /// <summary>
        /// En: Stored PositionY
        /// <summary>
        public float PositionY;

        /// <summary>
        /// Written with single quotes doubled by EscapeSql; a null value is written as an empty
        /// string.
        /// </summary>
        public string Guid;

        /// <summary>
        /// Level comes from the base default constructor, which uses LevelController.currentLevel.
        /// </summary>
        public DBDataKey()
        {
        }

        public override void Fill(SqliteDataReader reader)
        {
            base.Fill(reader);

            PositionX = reader.GetFloat(2);
            PositionY = reader.GetFloat(3);
            Guid = reader.GetString(4);
        }

        public override string ReadyToFillParamsStringQueryPart
        {
            get
            {
                return base.ReadyToFillParamsStringQueryPart + "PositionX = {1}, PositionY = {2}, Guid = '{3}'";
            }
        }

        public override string UpdateParamsStringQueryPart
        {
            get
            {
                return string.Format(System.Globalization.CultureInfo.InvariantCulture, ReadyToFillParamsStringQueryPart, level, PositionX, PositionY, EscapeSql(Guid));
            }
        }

        public override string ParamsListStringQueryPart
        {
            get
            {
                return base.ParamsListStringQueryPart + " PositionX, PositionY, Guid";
            }
        }

        public override string ParamsFillListStringQueryPart
        {
            get
            {
                // With level 2, position (1.5, -3) and GUID a'b this gives 2,1.5, -3, 'a''b'.
                return string.Format(System.Globalization.CultureInfo.InvariantCulture, base.ParamsFillListStringQueryPart + "{0}, {1}, '{2}'", PositionX, PositionY, EscapeSql(Guid));
            }
        }
    }
}
