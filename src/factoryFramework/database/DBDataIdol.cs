/*
 * Persists an idol: its position, its IdolType, and two GraphicVector values for the body and side
 * graphics, with all three enums stored as integers. Fill reads columns 2 to 6 after the base
 * class has read OID and level. The string properties build the update and insert fragments in the
 * same column order as those indexes.
 */
using NorbeLor.EnemyObject.Idol;
using Mono.Data.Sqlite;
using System.Data;
using Sqo;

namespace factoryFramework.database
{
    public class DBDataIdol : DBDataAbstract
    {
        public float positionX;
        public float positionY;
        public IdolType type;
        public GraphicVector graphicBody;
        public GraphicVector sideBody;

        public DBDataIdol() : base(LevelController.currentLevel) { }

        public override void Fill(SqliteDataReader reader)
        {
            base.Fill(reader);

            positionX = reader.GetFloat(2);
            positionY = reader.GetFloat(3);
            type = (IdolType)reader.GetInt32(4);
            // The casts accept any stored integer, including ones with no matching enum member.
            graphicBody = (GraphicVector)reader.GetInt32(5);
            sideBody = (GraphicVector)reader.GetInt32(6);
        }

        public override string ReadyToFillParamsStringQueryPart
        {
            get
            {
                return base.ReadyToFillParamsStringQueryPart +
                     "PositionX = {1}, " +
                     "PositionY = {2}, " +
                     "Type = '{3}', " +
                     "GraphicBody = '{4}', " +
                     "SideBody = '{5}'";
            }
        }

        public override string UpdateParamsStringQueryPart
        {
            get
            {
                // Enums are cast to int before formatting, so the SQL gets numbers; a type with
                // value 2 writes Type = '2'.
                return string.Format(System.Globalization.CultureInfo.InvariantCulture, ReadyToFillParamsStringQueryPart, level, positionX, positionY, (int)type, (int)graphicBody, (int)sideBody);
            }
        }

        public override string ParamsListStringQueryPart
        {
            get
            {
                return base.ParamsListStringQueryPart + " PositionX, PositionY, Type, GraphicBody, SideBody";
            }
        }

        public override string ParamsFillListStringQueryPart
        {
            get
            {
                // With level 1, position (4.5, 0) and enum values 2, 1 and 0 this gives 1,4.5, 0,
                // 2, 1, 0.
                return string.Format(System.Globalization.CultureInfo.InvariantCulture, base.ParamsFillListStringQueryPart + "{0}, {1}, {2}, {3}, {4}", positionX, positionY, (int)type, (int)graphicBody, (int)sideBody);
            }
        }
    }
}
