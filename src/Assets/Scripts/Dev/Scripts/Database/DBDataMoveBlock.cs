/*
 * Persists a moving block: its current position, the start and end points of its path, its
 * velocity and a ToForward direction flag. Fill reads columns 2 to 10 after the base class has
 * read OID and level. The string properties produce the update SET clause and the insert column
 * and value lists in that same column order, and the bool is written as 1 or 0 in both query
 * kinds.
 */
using System.Data;
using factoryFramework.database;
using Mono.Data.Sqlite;
using Sqo;

namespace Assets.Scripts.Dev.Scripts.Database
{
    public class DBDataMoveBlock : DBDataAbstract
    {
        public float positionX;
        public float positionY;

        public float positionStartX;
        public float positionStartY;
        //позиция окончания
        public float positionEndX;
        public float positionEndY;

        public float velocityX;
        public float velocityY;

        public bool ToForward;

        public DBDataMoveBlock() : base(LevelController.currentLevel){}

        public override void Fill(SqliteDataReader reader)
        {
            base.Fill(reader);

            // These indexes must match the table's column order, from PositionX at 2 through
            // ToForward at 10; reordering the table or ParamsListStringQueryPart without changing
            // them would load values into the wrong fields.
            positionX = reader.GetFloat(2);
            positionY = reader.GetFloat(3);
            
            positionStartX = reader.GetFloat(4);
            positionStartY = reader.GetFloat(5);
            positionEndX = reader.GetFloat(6);
            positionEndY = reader.GetFloat(7);
            velocityX = reader.GetFloat(8);
            velocityY = reader.GetFloat(9);
            ToForward = reader.GetBoolean(10);
        }

        public override string ReadyToFillParamsStringQueryPart
        {
            get
            {
                return base.ReadyToFillParamsStringQueryPart +
                                 "PositionX = {1}, "+
                                 "PositionY = {2}, "+
                                 "PositionStartX = '{3}', "+
                                 "PositionStartY = {4}, "+
                                 "PositionEndX = '{5}', "+
                                 "PositionEndY = {6}, "+
                                 "VelocityX = {7}, "+
                                 "VelocityY = {8}, "+
                                 "ToForward = {9}";
            }
        }

        public override string UpdateParamsStringQueryPart
        {
            get
            {
                // Arguments follow the {0} to {9} placeholders: level first, then the eight
                // floats, then ToForward as 1 or 0. The invariant culture keeps the decimal point,
                // so a velocityX of 0.25 prints as 0.25.
                return string.Format(System.Globalization.CultureInfo.InvariantCulture, ReadyToFillParamsStringQueryPart, level, positionX, positionY, positionStartX, positionStartY, positionEndX, positionEndY, velocityX, velocityY, ToForward ? 1: 0);
            }
        }

        public override string ParamsListStringQueryPart
        {
            get
            {
                return base.ParamsListStringQueryPart + " PositionX, PositionY, PositionStartX, PositionStartY, PositionEndX, PositionEndY, VelocityX, VelocityY, ToForward";
            }
        }

        public override string ParamsFillListStringQueryPart
        {
            get
            {
                // The base part supplies the level followed by a comma, so level 1 with every
                // float 0 and ToForward true gives 1,0, 0, 0, 0, 0, 0, 0, 0, 1.
                return string.Format(System.Globalization.CultureInfo.InvariantCulture, base.ParamsFillListStringQueryPart + "{0}, {1}, {2}, {3}, {4}, {5}, {6}, {7}, {8}", positionX, positionY, positionStartX, positionStartY, positionEndX, positionEndY, velocityX, velocityY,  ToForward? 1: 0);
            }
        }
    }
}
