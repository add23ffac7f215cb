/*
 * Builds the SQL text that SQLiteController runs. It holds format templates for select, count,
 * delete, update and insert, the list of CREATE TABLE statements run at startup, and the
 * statements that empty every table. Table names come from the data type: DBDateItem maps to the
 * DBDataItem table, and every other type uses its own type name. Column lists and values for
 * updates and inserts come from the DBDataAbstract object itself, and level and OID values are
 * formatted straight into the text.
 */
using UnityEngine;
using System;
using factoryFramework.database;

/// <summary>
/// Класс-помощник SQL запросов
/// </summary>
public class SQLiteQueryHelper : MonoBehaviour
{
    /// <summary>
    /// Запрос на выбор всех объектов из таблицы
    /// </summary>
    private const string SELECT = "SELECT {0} FROM {1} WHERE level = {2}";
    /// <summary>
    /// The count template, also filtered by level. Because ALL ends with a space, the count
    /// argument becomes "* " inside the parentheses.
    /// </summary>
    private const string SELECT_COUNT = "SELECT count({0}) FROM {1} WHERE level = {2}";
    /// <summary>
    /// Запрос на удаление объекта из таблицы
    /// </summary>
    private const string DELETE = "DELETE FROM {0} WHERE {1} = {2}";
    /// <summary>
    /// Запрос на обновление объекта
    /// </summary>
    private const string UPDATE = "UPDATE {0} set {2} where OID = {1}";
    /// <summary>
    /// Запрос на вставку объекта в таблицу
    /// </summary>
    private const string INSERT = "INSERT into {0} ({1}) VALUES ({2});SELECT CAST(last_insert_rowid() AS int)";
    /// <summary>
    /// Все параметры
    /// </summary>
    private const string ALL = "* ";
    /// <summary>
    /// Айдишник
    /// </summary>
    private const string ID_PROP = "OID";
    /// <summary>
    /// Запрос на очистку таблиц
    /// </summary>
	public const string DROP_TABLES = "" +
										"DELETE FROM DBAchievementData;" +
										"DELETE FROM DBDataBox;" +
										"DELETE FROM DBDataEnemy;" +
										"DELETE FROM DBDataItem;" +
										"DELETE FROM DBDataKey;" +
										"DELETE FROM DBDataStone;" +
										"DELETE FROM DBDataUseableItem;" +
										"DELETE FROM DBDataUBlock;" +
										"DELETE FROM DBParametrData;" +
										"DELETE FROM DBDataMoveBlock;" +
										"DELETE FROM DBDataSpike;" +
										"DELETE FROM DBDataIdol;" +
										"DELETE FROM DBDataGate;" +
										"DELETE FROM DBDataThicket;" +
										"DELETE FROM DBDataTunnel";
    /// <summary>
    /// Запрос на создание таблиц
    /// </summary>
    public static string[] CREATE_TABLES = new string[]
    {
        "CREATE TABLE IF NOT EXISTS [DBAchievementData] ([OID] INTEGER  NOT NULL PRIMARY KEY AUTOINCREMENT," +
        "[Level] INTEGER  NULL," +
        "[AchievementGuid] TEXT  NULL," +
        "[CurrentStageIndex] INTEGER  NULL," +
        "[Progress] FLOAT  NULL," +
        "[Status] INTEGER  NULL" +
        ");",
        "CREATE TABLE IF NOT EXISTS [DBDataBox] ([OID] INTEGER  NOT NULL PRIMARY KEY AUTOINCREMENT," +
        "[Level] INTEGER  NULL," +
        "[PositionX] FLOAT  NULL," +
        "[PositionY] FLOAT  NULL," +
        "[Guid] TEXT  NULL," +
        "[IsClosed] BOOLEAN  NULL," +
        "[Type] INTEGER  NULL," +
        "[InGround] BOOLEAN  NULL" +
        ");",
        "CREATE TABLE IF NOT EXISTS [DBDataEnemy] ([OID] INTEGER  NOT NULL PRIMARY KEY AUTOINCREMENT," +
        "[Level] INTEGER  NULL," +
        "[PositionX] FLOAT  NULL," +
        "[PositionY] FLOAT  NULL," +
        "[State] INTEGER  NULL," +
        "[StartPositionX] FLOAT  NULL," +
        "[StartPositionY] FLOAT  NULL," +
        "[FloatValue] FLOAT  NULL," +
        "[Type] INTEGER  NULL" +
        ");",
        "CREATE TABLE IF NOT EXISTS [DBDataItem] ([OID] INTEGER  PRIMARY KEY AUTOINCREMENT NOT NULL," +
        "[Level] INTEGER DEFAULT '0' NOT NULL," +
        "[PositionX] FLOAT  NULL," +
        "[PositionY] FLOAT  NULL," +
        "[Guid] TEXT  NULL," +
        "[ItemType] INTEGER  NULL," +
        "[State] INTEGER  NULL," +
        "[Count] INTEGER DEFAULT '1' NOT NULL" +
        ");",
        "CREATE TABLE IF NOT EXISTS [DBDataKey] ([OID] INTEGER  NOT NULL PRIMARY KEY AUTOINCREMENT," +
        "[Level] INTEGER  NULL," +
        "[PositionX] FLOAT  NULL," +
        "[PositionY] FLOAT  NULL," +
        "[Guid] TEXT  NULL)",
        "CREATE TABLE IF NOT EXISTS [DBDataStone] ([OID] INTEGER  NOT NULL PRIMARY KEY AUTOINCREMENT," +
        "[Level] INTEGER  NULL," +
        "[PositionX] FLOAT  NULL," +
        "[PositionY] FLOAT  NULL," +
        "[Circle] BOOLEAN  NULL," +
        "[Sprite] TEXT  NULL," +
        "[IsAdmin] BOOLEAN  NULL," +
        "[IsFullUndigableAdmin] BOOLEAN  NULL" +
        ");",
        "CREATE TABLE IF NOT EXISTS [DBDataUseableItem] ([OID] INTEGER  NOT NULL PRIMARY KEY AUTOINCREMENT," +
        "[Level] INTEGER  NULL," +
        "[PositionX] FLOAT  NULL," +
        "[PositionY] FLOAT  NULL," +
        "[Guid] TEXT  NULL," +
        "[Type] INTEGER  NULL," +
        "[BoolValue] BOOLEAN  NULL," +
        "[IntValue] INTEGER  NULL" +
        ");",
        "CREATE TABLE IF NOT EXISTS [DBParametrData] ([OID] INTEGER  PRIMARY KEY AUTOINCREMENT NOT NULL," +
        "[Level] INTEGER  NULL," +
        "[ParamID] INTEGER  NOT NULL," +
        "[FloatValue] FLOAT  NULL," +
        "[DateTimeValue] TEXT  NULL," +
        "[StringValue] TEXT  NULL," +
        "[IntValue] INTEGER  NULL," +
        "[BoolValue] BOOLEAN  NULL," +
        "[ObjectValue] TEXT  NULL," +
        "[ObjectValueType] TEXT  NULL);",
        "CREATE TABLE IF NOT EXISTS [DBDataUBlock] ([OID] INTEGER  NOT NULL PRIMARY KEY AUTOINCREMENT," +
        "[Level] INTEGER  NULL," +
        "[PositionX] INTEGER  NULL," +
        "[PositionY] INTEGER  NULL," +
        "[IsDigable] BOOLEAN  NULL," +
        "[BlockType] INTEGER  NULL," +
        "[Flags] TEXT  NULL," +
        "[RndSprites] TEXT  NULL, " +
        "[IsFloorFall] BOOLEAN NOT NULL)",
        "CREATE TABLE IF NOT EXISTS [DBDataTunnel] ([OID] INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT," +
        "[Level] INTEGER NULL," +
        "[PositionX] FLOAT NULL," +
        "[PositionY] FLOAT NULL," +
        "[Class] INTEGER NULL," +
        "[NumElement] INTEGER NULL)",
        "CREATE TABLE IF NOT EXISTS [DBDataMoveBlock] ([OID] INTEGER  NOT NULL PRIMARY KEY AUTOINCREMENT, " +
        "[Level] INTEGER  NULL, " +
        "[PositionX] FLOAT  NULL, " +
        "[PositionY] FLOAT  NULL, " +
        "[PositionStartX] FLOAT  NULL, " +
        "[PositionStartY] FLOAT  NULL, " +
        "[PositionEndX] FLOAT  NULL, " +
        "[PositionEndY] FLOAT  NULL, " +
        "[VelocityX] FLOAT  NULL, " +
        "[VelocityY] FLOAT  NULL, " +
        "[ToForward] BOOLEAN NOT NULL)",
        "CREATE TABLE IF NOT EXISTS [DBDataSpike] ([OID] INTEGER  NOT NULL PRIMARY KEY AUTOINCREMENT, " +
        "[Level] INTEGER  NULL, " +
        "[PositionX] FLOAT  NULL, " +
        "[PositionY] FLOAT  NULL, " +
        "[Type] INTEGER  NULL)",
        "CREATE TABLE IF NOT EXISTS [DBDataIdol] ([OID] INTEGER  NOT NULL PRIMARY KEY AUTOINCREMENT, " +
        "[Level] INTEGER  NULL, " +
        "[PositionX] FLOAT  NULL, " +
        "[PositionY] FLOAT  NULL, " +
        "[Type] INTEGER  NULL, " +
        "[GraphicBody] INTEGER  NULL, " +
        "[SideBody] INTEGER  NULL)",
        "CREATE TABLE IF NOT EXISTS [DBDataThicket] ([OID] INTEGER  NOT NULL PRIMARY KEY AUTOINCREMENT, " +
        "[Level] INTEGER  NULL, " +
        "[PositionX] FLOAT  NULL, " +
        "[PositionY] FLOAT  NULL)",
        "CREATE TABLE IF NOT EXISTS [DBDataGate] ([OID] INTEGER  NOT NULL PRIMARY KEY AUTOINCREMENT, " +
        "[Level] INTEGER  NULL, " +
        "[PositionX] FLOAT  NULL, " +
        "[PositionY] FLOAT  NULL, " +
        "[Class] INTEGER  NULL, " +
        "[IsOpen] BOOLEAN  NULL, " +
        "[Number] INTEGER  NULL)",
    };

	/// <summary>
	/// The constructor is empty. Every builder method is static, so the helpers need no instance.
	/// </summary>
	public SQLiteQueryHelper()
	{

	}

    #region Запросы

    /// <summary>
    /// Возвращает SELECT запрос на выборку всех объектов из таблицы
    /// </summary>
    /// <typeparam name="T">Вид объекта</typeparam>
    /// <returns>Строку запроса к БД</returns>
    public static string BuildGetAllObjectsQuery<T>(int level)
    {
        // For example, DBDataStone at level 3 gives "SELECT *  FROM DBDataStone WHERE level = 3",
        // with a double space from the trailing space in ALL. SQLiteController reads every column
        // of the result through each type's Fill.
        return string.Format(SELECT, ALL, GetTableName<T>(), level);
    }

    /// <summary>
    /// For example, DBDataStone at level 3 gives "SELECT count(* ) FROM DBDataStone WHERE level =
    /// 3". It returns a single count, which GetObjectsAny compares with zero.
    /// </summary>
    public static string BuildGetAnyObjectsQuery<T>(int level)
    {
        return string.Format(SELECT_COUNT, ALL, GetTableName<T>(), level);
    }

    /// <summary>
    /// The generic form resolves the name from T at compile time, not from the runtime type of any
    /// object.
    /// </summary>
    private static string GetTableName<T>()
    {
        // DBDateItem is the one type whose name differs from its table. Any other type needs a
        // table named exactly like its class, or the query fails.
        if (typeof(T) == typeof(DBDateItem))
            return "DBDataItem";
        // For any other T, the type name is used as the table name as it stands.
        return typeof(T).Name;
    }

    /// <summary>
    /// Возвращает Update запрос для обновления конкретного объекта по айди
    /// </summary>
    /// <typeparam name="T">Вид объекта</typeparam>
    /// <param name="o">Объект</param>
    /// <returns>Строку запроса к БД</returns>
    public static string BuildUpdateQuery<T>(T o) where T : DBDataAbstract
    {
        // Placeholder {2} comes before {1} in the template, so the column assignments from
        // UpdateParamsStringQueryPart come first and the object's OID goes into the WHERE clause.
        // For example, an OID of 17 gives "where OID = 17".
        return string.Format(UPDATE, GetTableName<T>(), o.OID, o.UpdateParamsStringQueryPart);
    }

    /// <summary>
    /// Возвращает INSERT запрос для вставки конкретного объекта в таблицу
    /// </summary>
    /// <typeparam name="T">Вид объекта</typeparam>
    /// <param name="o">Объект</param>
    /// <returns>Строку запроса к БД</returns>
    public static string BuildInsertQuery<T>(T o) where T : DBDataAbstract
    {
        // The column list and the values list come from the object and must match in order and
        // count. The template appends a last_insert_rowid select after the insert, which is why
        // SQLiteController can read the new OID with ExecuteScalar.
        return string.Format(INSERT, GetTableName<T>(), o.ParamsListStringQueryPart, o.ParamsFillListStringQueryPart);
    }

    /// <summary>
    /// This overload uses the object's runtime type, not a generic argument. A null object throws
    /// here.
    /// </summary>
    public static string GetTableName(object o)
    {
        // The same DBDateItem to DBDataItem mapping as in the generic overload, so both forms name
        // the same table.
        if (o.GetType() == typeof(DBDateItem))
            return "DBDataItem";
        // For any other object, the runtime type name is used as the table name.
        return o.GetType().Name;
    }

    /// <summary>
    /// Возвращает Delete запрос для удаления конкретного объекта из таблицы по айди
    /// </summary>
    /// <param name="o">Объект</param>
    /// <returns>Строку запроса к БД</returns>
    public static string BuildDeleteObjectQuery(object o)
    {
        // For example, an object of type DBDataStone with OID 5 gives "DELETE FROM DBDataStone
        // WHERE OID = 5". An object that is not a DBDataAbstract makes the cast null, and reading
        // OID then throws.
        return string.Format(DELETE, GetTableName(o), ID_PROP, (o as DBDataAbstract).OID);
    }

    #endregion
}
