/*
 * Persists a spike: its position and a SpikesType stored as an integer. Fill reads columns 2 to 4
 * after the base class has read OID and level. The string properties produce the update and insert
 * fragments with floats formatted in the invariant culture.
 */
using NorbeLor.Spikes;
using System;
using System.Data;
using Mono.Data.Sqlite;
using Sqo;

namespace factoryFramework.database
{
    public class DBDataSpike : DBDataAbstract
    {
        public float positionX;
        public float positionY;
        public SpikesType type;

        public DBDataSpike() : base(LevelController.currentLevel) { }

        public override void Fill(SqliteDataReader reader)
        {
            base.Fill(reader);

            positionX = reader.GetFloat(2);
            positionY = reader.GetFloat(3);
            // Any stored integer is cast without a check, so values with no SpikesType member load
            // as they are.
            type = (SpikesType)reader.GetInt32(4);
        }

        public override string ReadyToFillParamsStringQueryPart
        {
            get
            {
                return base.ReadyToFillParamsStringQueryPart + 
                     "PositionX = {1}, " +
                     "PositionY = {2}, " +
                     "Type = '{3}'";
            }
        }

        public override string UpdateParamsStringQueryPart
        {
            get
            {
                // Level 1, position (3, 0.5) and a type value of 2 give Level = 1, PositionX = 3,
                // PositionY = 0.5, Type = '2'.
                return string.Format(System.Globalization.CultureInfo.InvariantCulture, ReadyToFillParamsStringQueryPart, level, positionX, positionY, (int)type);
            }
        }

        public override string ParamsListStringQueryPart
        {
            get
            {
                return base.ParamsListStringQueryPart + " PositionX, PositionY, Type";
            }
        }

        public override string ParamsFillListStringQueryPart
        {
            get
            {
                // The same values give 1,3, 0.5, 2.
                return string.Format(System.Globalization.CultureInfo.InvariantCulture, base.ParamsFillListStringQueryPart + "{0}, {1}, {2}", positionX, positionY, (int)type);
            }
        }
    }
}
