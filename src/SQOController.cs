/*
 * Wraps a Siaqodb object database kept in a "sqo" folder under persistentDataPath. The private _db
 * property opens it lazily through DBInit, which opens nothing when the folder is missing. Reads
 * are filtered by level, mostly against LevelController.currentLevel. Close(true) stores a
 * MIGRATED_FROM_SQO parameter before closing, and from then on IsExistsAndFilled reports false.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using Sqo;
using factoryFramework.database;

/// <summary>
/// Контроллер БД Siaqodb
/// </summary>
public class SQOController : Singleton<SQOController>
{
    /// <summary>
    /// Сиаквод - наше все
    /// </summary>
    public Sqo.Siaqodb db;

    /// <summary>
    /// StartTransaction opens this single shared transaction, and FinishTransaction commits and
    /// clears it.
    /// </summary>
    Sqo.Transactions.ITransaction currentTransaction;

	public SQOController()
	{
		Instance = this;
	}
	
	/// <summary>
	/// This property opens the database on first use. If the folder does not exist it returns null,
	/// so a `_db.` call then throws.
	/// </summary>
	private Sqo.Siaqodb _db
	{
		get
		{
			if(db == null)
			{
				DBInit();
			}
			return db;
		}
	}

    private void Start()
    {
        System.Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
    }

    /// <summary>
    /// Инициализация
    /// </summary>
    public bool DBInit()
    {
        // The folder is never created here. Without it, db stays null and false is returned.
        if (!System.IO.Directory.Exists(Application.persistentDataPath + "/sqo")) return false;
        db = new Sqo.Siaqodb(Application.persistentDataPath + "/sqo");
        return true;
    }


    /// <summary>
    /// Удаление базы
    /// </summary>
    public bool DropDB(bool fromPausePanel = false)
    {
        try
        {
            // DropDB reads the field rather than the property, so it never opens the database
            // itself and returns false when the database is not already open.
            if (db == null)
            {
                return false;
            }
            var types = db.GetAllTypes();
            StartTransaction();
            for (int i = 0; i < types.Count; i++)
            {
                // Each stored type is resolved by name through Type.GetType and dropped inside the
                // shared transaction. Afterwards the database is flushed and the transaction
                // committed.
                db.DropType(System.Type.GetType(types[i].Name), currentTransaction);
            }
            db.Flush();
            FinishTransaction();
            return true;
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }
        return false;
    }

    public void StartTransaction()
    {
        if (currentTransaction == null)
        {
            currentTransaction = _db.BeginTransaction();
        }
    }

    public void FinishTransaction()
    {
        // The transaction is committed only if one is open, but the field is cleared either way.
        if (currentTransaction != null)
        {
            currentTransaction.Commit();
        }
        currentTransaction = null;
    }

    /// <summary>
    /// Количество объектов на текущем уровне
    /// </summary>
    /// <typeparam name="T">Вид объекта</typeparam>
    /// <returns>Количество объектов</returns>
    public int GetObjectsCount<T>() where T : DBDataAbstract
    {
        // Only objects whose level equals the current level are counted.
        return _db.Query<T>().Count(data => data.level == LevelController.currentLevel);
    }

    /// <summary>
    /// Проверить, есть ли объекты на карте
    /// </summary>
    /// <typeparam name="T">Вид объекта</typeparam>
    /// <returns>Есть ли объекты, да/нет</returns>
    public bool GetObjectsAny<T>() where T : DBDataAbstract
    {
        return _db.Query<T>().Any(data => data.level == LevelController.currentLevel);
    }

    /// <summary>
    /// After the object is stored, its OID is returned through a cast to T. A data object that is
    /// not a T throws InvalidCastException.
    /// </summary>
    public int AddObject<T>(object data, bool category = false) where T : DBDataAbstract
    {
		_db.StoreObject(data);
		return ((T)data).OID;
    }

	public void DeleteObject(object obj) 
	{
		try 
		{
			// A failed delete is logged with the stack trace and is not rethrown.
			_db.Delete(obj);
		} 
		catch (Exception e) 
		{			
			Debug.LogError("Object was deleted "+obj+" "+e.StackTrace);
		}
	}

    /// <summary>
    /// Получить объекты текущего уровня из базы
    /// </summary>
    /// <typeparam name="T">Вид объекта</typeparam>
    /// <returns></returns>
    public IEnumerable<T> GetAllObjects<T>() where T : DBDataAbstract
    {
        return _db.Query<T>().Where(data => data.level == LevelController.currentLevel);
    }

    public IEnumerable<T> GetAllObjects<T>(int level) where T : DBDataAbstract
    {
        // Unlike the overload above, this one filters by the given level instead of the current
        // one.
        return _db.Query<T>().Where(data => data.level == level);
    }

    /// <summary>
    /// Возвращает объект из таблицы DBParametrData
    /// </summary>
    /// <param name="param"></param>
    /// <returns></returns>
    public DBParametrData GetParamData(int param)
    {
        // DefaultIfEmpty(null) makes First return null when no row matches. There is no level
        // filter, so the first matching row on any level is returned.
        return _db.Query<DBParametrData>().Where(data => data.paramid == param).DefaultIfEmpty(null).First();
    }

    /// <summary>
    /// Проверяет подключение
    /// </summary>
    /// <returns></returns>
    public bool IsExistsAndFilled()
    {
        try
        {
            // This is true only when the database opens, the current level has parameter rows,
            // MAP_GENERATED exists and MIGRATED_FROM_SQO does not. Any exception is logged and
            // gives false.
            return _db != null && GetObjectsAny<DBParametrData>() && GetParamData(SaveController.MAP_GENERATED) != null && GetParamData(SaveController.MIGRATED_FROM_SQO) == null;
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
            return false;
        }
    }

    public void Close(bool migrated)
    {	
		try
		{
            if (db == null)
            {
                return;
            }
   			// The migration marker is stored before closing, so later IsExistsAndFilled calls
   			// return false.
   			if(migrated)
   			{
   				AddObject<DBParametrData>(new DBParametrData(SaveController.MIGRATED_FROM_SQO, 0) { BoolValue = true });
   			}
            db.Close();
            // The field is cleared, so the next _db access opens the database again. Any exception
            // in Close is swallowed.
            db = null;
        } 
		catch (Exception)
		{
            
		}
    }
}
