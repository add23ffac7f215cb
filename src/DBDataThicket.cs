/*
 * Maps a thicket position to a database row. Fill reads two floats from ordinals 2 and 3, and the
 * query-part properties emit the PositionX and PositionY columns with their invariant-culture
 * values, with level in placeholder {0} for updates.
 */
using Mono.Data.Sqlite;
using factoryFramework.database;

public class DBDataThicket : DBDataAbstract
{
    public float positionX;
    public float positionY;

    public DBDataThicket() : base(LevelController.currentLevel)
    {
    }

    public override void Fill(SqliteDataReader reader)
    {
        base.Fill(reader);
        // The lower-case fields map to the PositionX and PositionY columns listed in
        // ParamsListStringQueryPart.
        positionX = reader.GetFloat(2);
        positionY = reader.GetFloat(3);
    }

    public override string ReadyToFillParamsStringQueryPart
    {
        get
        {
            return base.ReadyToFillParamsStringQueryPart +
                   "PositionX = {1}, PositionY = {2}";
        }
    }


    public override string UpdateParamsStringQueryPart
    {
        get
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, ReadyToFillParamsStringQueryPart, level,
                positionX,
                positionY);
        }
    }


    public override string ParamsListStringQueryPart
    {
        get { return base.ParamsListStringQueryPart + " PositionX, PositionY"; }
    }

    public override string ParamsFillListStringQueryPart
    {
        get
        {
            // No level argument is passed here, so this class's own values start at {0}.
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, base.ParamsFillListStringQueryPart + "{0}, {1}",
                positionX,
                positionY);
        }
    }
}
