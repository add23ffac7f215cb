using UnityEngine;
using System;
using Sqo;
using Mono.Data.Sqlite;
using System.Data;
using factoryFramework.database;


namespace factoryFramework.database
{
    /// <summary>
    /// Use to save your data classes
    /// </summary>
    [Serializable]
    public class DBDataEnemy : DBDataAbstract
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
        /// En: Current enemy state
        /// <summary>
        public EnemyState state;

        /// <summary>
        /// En: Start position - X
        /// <summary>
        public float StartPositionX;

        /// <summary>
        /// En: Start position - Y
        /// <summary>
        public float StartPositionY;

        /// <summary>
        /// En: Surplus float value
        /// <summary>
        public float FloatValue;

        /// <summary>
        /// En: Enemy type
        /// <summary>
        public EnemiesTypes Type;

        /// <summary>
        /// для рассчета полученного здоровья
        /// <summary>
        public float health;

        public DBDataEnemy()
        {

        }

        /// <summary>
        /// Заполнение из базы данных
        /// </summary>
        /// <param name="reader">SQLite cursor</param>
        public override void Fill(SqliteDataReader reader)
        {
            base.Fill(reader);

            PositionX = reader.GetFloat(2);
            PositionY = reader.GetFloat(3);
            state = (EnemyState)reader.GetInt32(4);
            StartPositionX = reader.GetFloat(5);
            StartPositionY = reader.GetFloat(6);
            FloatValue = reader.GetFloat(7);
            Type = (EnemiesTypes)reader.GetInt32(8);
        }

        public override string ReadyToFillParamsStringQueryPart
        {
            get
            {
                return base.ReadyToFillParamsStringQueryPart + "PositionX = {1}, PositionY = {2}, State = {3}, StartPositionX = {4}, StartPositionY = {5}, FloatValue = {6}, Type = {7}";
            }
        }

        public override string UpdateParamsStringQueryPart
        {
            get
            {
                return string.Format(System.Globalization.CultureInfo.InvariantCulture, ReadyToFillParamsStringQueryPart, level, PositionX, PositionY, (int)state, StartPositionX, StartPositionY, FloatValue, (int)Type);
            }
        }

        public override string ParamsListStringQueryPart
        {
            get
            {
                return base.ParamsListStringQueryPart + " PositionX, PositionY, State, StartPositionX, StartPositionY, FloatValue, Type";
            }
        }

        public override string ParamsFillListStringQueryPart
        {
            get
            {
                return string.Format(System.Globalization.CultureInfo.InvariantCulture, base.ParamsFillListStringQueryPart + "{0}, {1}, {2}, {3}, {4}, {5}, {6}", PositionX, PositionY, (int)state, StartPositionX, StartPositionY, FloatValue, (int)Type);
            }
        }
    }
}
