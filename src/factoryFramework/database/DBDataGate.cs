/*
 * Saves a gate-related object: its position, a GateClass value that tells manager, button and gate
 * entries apart, an open flag and a number. Fill reads columns 2 to 6 after the base class has
 * read OID and level. The query properties write the enum as its integer and the flag as 1 or 0.
 */
using System.Data;
using Mono.Data.Sqlite;
using Sqo;

namespace factoryFramework.database
{
    public class DBDataGate : DBDataAbstract
    {
        //позиция ворот
        public float positionX;
        public float positionY;
        public GateClass Class;
        public bool IsOpen;
        public int Number;

        public DBDataGate() : base(LevelController.currentLevel) { }

        /// <summary>
        /// Stored as its integer value, so manager is 0, button 1 and gate 2; reordering or
        /// inserting members changes what saved rows mean.
        /// </summary>
        public enum GateClass
        {
            manager,
            button,
            gate
        }

        public override void Fill(SqliteDataReader reader)
        {
            base.Fill(reader);

            positionX = reader.GetFloat(2);
            positionY = reader.GetFloat(3);
            Class = (GateClass)reader.GetInt32(4);
            // Only a stored 1 counts as open; any other integer reads as closed.
            IsOpen = reader.GetInt32(5) == 1 ? true : false;
            Number = reader.GetInt32(6);
        }

        public override string ReadyToFillParamsStringQueryPart
        {
            get
            {
                return base.ReadyToFillParamsStringQueryPart + "PositionX = {1}, PositionY = {2}, Class = '{3}', IsOpen = '{4}', Number = '{5}'";
            }
        }

        public override string UpdateParamsStringQueryPart
        {
            get
            {
                return string.Format(System.Globalization.CultureInfo.InvariantCulture, ReadyToFillParamsStringQueryPart, level, positionX, positionY, (int)Class, IsOpen ? 1 : 0, Number);
            }
        }

        public override string ParamsListStringQueryPart
        {
            get
            {
                return base.ParamsListStringQueryPart + " PositionX, PositionY, Class, IsOpen, Number";
            }
        }

        public override string ParamsFillListStringQueryPart
        {
            get
            {
                // With level 3, position (5, 1), class button, open and number 7 this gives 3,5,
                // 1, 1, 1, 7.
                return string.Format(System.Globalization.CultureInfo.InvariantCulture, base.ParamsFillListStringQueryPart + "{0}, {1}, {2}, {3}, {4}", positionX, positionY, (int)Class, IsOpen? 1 : 0, Number);
            }
        }
    }
}
