/*
 * Maps a box row between SQLite and memory: position, a GUID, a closed flag, the box type stored
 * as its integer and an in-ground flag. Fill reads columns 2 to 7 after the base class has read
 * OID and level. The query properties write both bools as 1 or 0, which GetBoolean reads back.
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
    public class DBDataBox : DBDataAbstract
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
        /// En: Stored items
        /// <summary>
        public string[] Items;

        /// <summary>
        /// En: Generated item
        /// <summary>
        public string Guid;

        /// <summary>
        /// En: IsClosed
        /// <summary>
        public bool IsClosed;

        /// <summary>
        /// Box type
        /// </summary>
        public BoxTypes type;
        /// <summary>
        /// Leaves level to the base default constructor, which takes LevelController.currentLevel.
        /// </summary>
        public DBDataBox()
        {
        }

        /// <summary>
        /// A box counts as a chest when it carries a non-empty item GUID; a null Guid, or one
        /// loaded as an empty string, is not a chest.
        /// </summary>
        public bool IsChest { get { return !string.IsNullOrEmpty(Guid);  } }

        /// <summary>
        /// Wraps the public _inGround field, which Fill and the query properties use directly, so
        /// both views hold the same value.
        /// </summary>
        public bool inGround { get { return _inGround; } set { _inGround = value; } }
        public override void Fill(SqliteDataReader reader)
        {
            base.Fill(reader);
            PositionX = reader.GetFloat(2);
            PositionY = reader.GetFloat(3);
            Guid = reader.GetString(4);
            IsClosed = reader.GetBoolean(5);
            type = (BoxTypes)reader.GetInt32(6);
            _inGround = reader.GetBoolean(7);
        }

        public override string ReadyToFillParamsStringQueryPart
        {
            get
            {
                return base.ReadyToFillParamsStringQueryPart + "PositionX = {1}, PositionY = {2}, Guid = '{3}', IsClosed = {4}, Type = {5}, InGround = {6}";
            }
        }

        public override string UpdateParamsStringQueryPart
        {
            get
            {
                // Placeholders {0} to {6} take level, the two positions, the escaped Guid,
                // IsClosed, the type number and _inGround. An example result is Level = 1,
                // PositionX = 2.5, PositionY = 0, Guid = 'a', IsClosed = 1, Type = 0, InGround =
                // 0.
                return string.Format(System.Globalization.CultureInfo.InvariantCulture, ReadyToFillParamsStringQueryPart, level, PositionX, PositionY, EscapeSql(Guid), IsClosed? 1 : 0, (int)type, _inGround ? 1 : 0);
            }
        }

        public override string ParamsListStringQueryPart
        {
            get
            {
                return base.ParamsListStringQueryPart + " PositionX, PositionY, Guid, IsClosed, Type, InGround";
            }
        }

        public override string ParamsFillListStringQueryPart
        {
            get
            {
                // The base part contributes the level and a comma, so level 1 gives 1,2.5, 0, 'a',
                // 1, 0, 0 for the same values.
                return string.Format(System.Globalization.CultureInfo.InvariantCulture, base.ParamsFillListStringQueryPart + "{0}, {1}, '{2}', {3}, {4}, {5}", PositionX, PositionY, EscapeSql(Guid), IsClosed ? 1 : 0, (int)type, _inGround? 1 : 0);
            }
        }

        public bool _inGround;
    }
}
