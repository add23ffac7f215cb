/*
 * Maps one box-generator row between SQLite and memory. Fill reads columns 2 to 6 after the base
 * class has read OID and level from columns 0 and 1. The string properties build the SET clause
 * for updates and the column and value lists for inserts. Each subclass string is appended to the
 * base part, so placeholder numbering continues after the base's {0} for Level.
 */
using System;
using System.Data;
using factoryFramework.database;
using Mono.Data.Sqlite;
using Sqo;

namespace Assets.Scripts.Dev.Scripts.Database
{
    public class DBDataBoxGenerator : DBDataAbstract
    {
        //позиция начала генератор
        public float positionX;
        public float positionY;
        //ID предмета из бокса
        public string Guid;
        //позиция окончания генератора
        public float positionEndX;
        public float positionEndY;

        /// <summary>
        /// Stamps the record with LevelController.currentLevel when it is created; Fill later
        /// overwrites it with the stored level.
        /// </summary>
        public DBDataBoxGenerator() : base(LevelController.currentLevel){}

        public override void Fill(SqliteDataReader reader)
        {
            base.Fill(reader);

            positionX = reader.GetFloat(2);
            positionY = reader.GetFloat(3);
            Guid = reader.GetString(4);
            positionEndX = reader.GetFloat(5);
            positionEndY = reader.GetFloat(6);
        }

        public override string ReadyToFillParamsStringQueryPart
        {
            get
            {
                return base.ReadyToFillParamsStringQueryPart + 
                                 "PositionX = {1}, "+
                                 "PositionY = {2}, "+
                                 "Guid = '{3}', "+
                                 "positionEndX = {4}, "+
                                 "positionEndY = {5}";
            }
        }

        public override string UpdateParamsStringQueryPart
        {
            get
            {
                // Uses the invariant culture so a float such as 1.5 prints as 1.5 and not 1,5.
                // EscapeSql doubles quotes in Guid, and a null Guid formats as an empty string,
                // giving Guid = ''.
                return string.Format(System.Globalization.CultureInfo.InvariantCulture, ReadyToFillParamsStringQueryPart, level, positionX, positionY, EscapeSql(Guid),positionEndX, positionEndY);
            }
        }

        public override string ParamsListStringQueryPart
        {
            get
            {
                return base.ParamsListStringQueryPart + " PositionX, PositionY, Guid, positionEndX, positionEndY";
            }
        }

        public override string ParamsFillListStringQueryPart
        {
            get
            {
                // With level 2, positions 1.5 and 3, end positions 4 and 3, and Guid abc this
                // yields 2,1.5, 3, 'abc', 4, 3, in the same order as ParamsListStringQueryPart.
                return string.Format(System.Globalization.CultureInfo.InvariantCulture, base.ParamsFillListStringQueryPart + "{0}, {1}, '{2}', {3}, {4}", positionX, positionY, EscapeSql(Guid), positionEndX, positionEndY);
            }
        }
    }
}
