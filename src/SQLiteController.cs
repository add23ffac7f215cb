/*
 * Keeps one static SQLite connection to a database file in the persistent data path, which is
 * copied from the packaged assets the first time. Open creates any missing tables and runs
 * per-type table updates inside a single transaction. Callers can group writes between
 * BeginTransaction and CommitTransaction. The commit runs on a background thread that also closes
 * the connection, so CheckandOpenCon and BeginTransaction join that thread and reopen the
 * connection before any further use. Most public methods return false, an empty list or null
 * without touching the database while LevelController reports that a tutorial has started.
 * Exceptions are caught and usually logged, not rethrown.
 */
using UnityEngine;
using System.Collections;
using Mono.Data.Sqlite;
using System;
using System.Data;
using System.IO;
using System.Data.Common;
using System.Threading;
using System.Collections.Generic;
using factoryFramework.database;

/// <summary>
/// Controlla interazioni con SQLite, utilizza Singleton pattern
/// </summary>
public class SQLiteController : Singleton<SQLiteController>
{
    /// <summary>
    /// The file name is used both under persistentDataPath and inside the packaged assets path.
    /// </summary>
    public const string DB_NAME = "DB.s3db";
    /// <summary>
    /// This single static connection is closed by CloseDB and reopened on demand by
    /// CheckandOpenCon.
    /// </summary>
    public static SqliteConnection dbcon;
    /// <summary>
    /// This is the background commit thread. It is joined before the connection or the transaction
    /// is touched again.
    /// </summary>
    public static Thread currentThread;

    private bool opened = false;
    /// <summary>
    /// The one shared transaction. AddObject attaches its commands to it, and it is null whenever
    /// no transaction is open.
    /// </summary>
    private static SqliteTransaction transaction = null;
	/// <summary>
	/// This stays true while the background commit runs. It makes CommitTransaction refuse to start
	/// a second commit.
	/// </summary>
	public static bool Commiting = false;

    /// <summary>
    /// This flag is static because the thread's ThreadStart delegate takes no arguments.
    /// </summary>
    private static bool withGC = false;

    /// <summary>
    /// Together with the string below, this limits errors whose message contains "Unable" to one
    /// log entry per instance.
    /// </summary>
    bool unableSended = false;

    string unable = "Unable";

    public SQLiteController()
    {
        Instance = this;
    }

    /// <summary>
    /// Инициализация
    /// </summary>
    public void Init()
    {
		// If Open fails, opened stays false, so a later Init call tries again.
		if (opened) 
		{
			return;
		}

        if (!Open())
        {
            return;
        }
    }

    /// <summary>
    /// Открывает соединение и инициализируем таблицы в случае их нехватки
    /// </summary>
    /// <returns></returns>
    private bool Open()
    {
		try
        {
            string filepath = string.Format("{0}/{1}", Application.persistentDataPath, DB_NAME);

            // On first run the file is fetched from the package's assets folder, using an
            // Android-style jar URL, and written to persistent storage.
            if (!File.Exists(filepath))
            {
                Debug.Log("Database not in Persistent path");
                // если не существует, копируем из StreamingAssets
                WWW loadDB = new WWW("jar:file://" + Application.dataPath + "!/assets/" + DB_NAME);
                // This busy-waits on the calling thread until the read completes.
                while (!loadDB.isDone) { }
                // then save to Application.persistentDataPath
                File.WriteAllBytes(filepath, loadDB.bytes);
                Debug.Log("Database written");
            }
            string sqliteConnectionString = "URI=file:" + filepath;
            dbcon = new SqliteConnection(sqliteConnectionString);
            CheckandOpenCon();
            // Table creation and updates share one transaction. It is committed synchronously here
            // and cleared, unlike the background commit in CommitTransaction.
            BeginTransaction();
            AddTables();
            UpdateTable();
            transaction.Commit();
            transaction.Dispose();
            transaction = null;
            opened = true;
        }
        catch (Exception)
        {
            return false;
        }
        return true;
    }

    public void CheckandOpenCon()
    {
        // Joining returns at once if the thread has already finished. This waits out a pending
        // commit, whose CloseDB would otherwise close the connection under this caller.
        if (currentThread != null) currentThread.Join();
        if (dbcon.State != ConnectionState.Open)
        {
            dbcon.Open();
            using (SqliteCommand cmd = dbcon.CreateCommand())
            {
                // SQLite's journal mode applies per connection, so it is set again on every
                // reopen. TRUNCATE empties the rollback journal at commit instead of deleting it.
                cmd.CommandText = "PRAGMA journal_mode = TRUNCATE";
                cmd.Prepare();
                cmd.ExecuteNonQuery();
            }
        }
    }

    /// <summary>
    /// Создает таблицы
    /// </summary>
    /// <returns>Статус создания</returns>
    private bool AddTables()
    {
        try
        {
            CheckandOpenCon();
            using (SqliteCommand cmd = dbcon.CreateCommand())
            {
                // Every statement is CREATE TABLE IF NOT EXISTS, so existing tables and their rows
                // are left as they are. The first failing statement ends the loop and the method
                // returns false.
                for (int i = 0; i < SQLiteQueryHelper.CREATE_TABLES.Length; i++)
                {
                    cmd.CommandText = SQLiteQueryHelper.CREATE_TABLES[i];
                    cmd.Prepare();
                    cmd.ExecuteNonQuery();
                }
            }
        }
        catch (Exception)
        {
            return false;
        }
        return true;
    }

    [Obsolete("Сделать нормально при первой возможности")]
    /// <summary>
    /// Обновляет таблицу до последней версии
    /// </summary>
    private void UpdateTable()
    {
        DBDataUBlock dataBlock = new DBDataUBlock();
        dataBlock.UpdateTable();
        DBDataStone dataStone = new DBDataStone();
        dataStone.UpdateTable();
        DBDataTunnel dataTunnel = new DBDataTunnel();
        dataTunnel.UpdateTable();
    }

    /// <summary>
    /// Использовать для открытия транзакции и выполнения грубых действий
    /// </summary>
    public bool BeginTransaction()
    {
        // During the tutorial no transaction is opened and false is returned.
        if (LevelController.ISTutorialStarted())
        {
            return false;
        }

        try
        {
            if (currentThread != null) currentThread.Join();
            // An already open transaction is reused, so repeated calls do not nest.
            if (transaction == null)
            {
                CheckandOpenCon();
                transaction = dbcon.BeginTransaction();
            }
        }
        catch (Exception)
        {
            return false;
        }

        return true;
    }

    public bool CommitTransaction(bool withGC)
    {
        if (LevelController.ISTutorialStarted())
        {
            return false;
        }

        try
        {
            // While a commit is still running, a new request returns false and does not touch that
            // commit.
            if (Commiting)
            {
                return false;
            }

            // With no open transaction this succeeds as a no-op and returns true.
            if (transaction != null)
            {
                Commiting = true;

                SQLiteController.withGC = withGC;

                // The commit runs off the main thread. The next CheckandOpenCon or
                // BeginTransaction joins it before going on.
                currentThread = new Thread(new ThreadStart(CreateCommitTransactionThread));
                currentThread.Start();
            }
        }
        catch (Exception)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// This is the thread body: commit, dispose and clear the transaction, then close the
    /// connection. Commiting is reset even if the commit throws.
    /// </summary>
    private void CreateCommitTransactionThread()
    {
        try
        {
            transaction.Commit();
            transaction.Dispose();
            transaction = null;
            CloseDB();
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }

        if (withGC)
        {
            GC.Collect(GC.MaxGeneration / 4, GCCollectionMode.Default);
        }

        // The flag is reset last, so a new commit is only accepted after this one has fully
        // finished.
        Commiting = false;
    }

    void OnDisable()
    {
        // OnDisable waits for a running commit before closing, so the thread does not commit on a
        // closed connection.
        if (currentThread != null && Commiting) 
		{
            currentThread.Join();
        }

        CloseDB();

        // After this, IsExistsAndFilled and SavingNow report false.
        dbcon = null;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        CloseDB();

        dbcon = null;
    }

    /// <summary>
    /// Проверить, есть ли объекты на карте
    /// </summary>
    /// <typeparam name="T">Вид объекта</typeparam>
    /// <param name="level">Уровень</param>
    /// <returns>Есть ли объекты, да/нет</returns>
    public bool GetObjectsAny<T>(int level)
    {
        if (LevelController.ISTutorialStarted())
        {
            return false;
        }

        try
        {
            // The count query comes from BuildGetAnyObjectsQuery. For example, 3 matching rows
            // give true and 0 rows give false. Errors are logged and give false.
            CheckandOpenCon();
            using (SqliteCommand cmd = dbcon.CreateCommand())
            {
                cmd.CommandText = SQLiteQueryHelper.BuildGetAnyObjectsQuery<T>(level);
                cmd.Prepare();
                int count = Convert.ToInt32(cmd.ExecuteScalar());
                return count > 0;
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return false;
        }
    }

    /// <summary>
    /// Создает данные для конкретного объекта
    /// </summary>
    /// <typeparam name="T">Вид объекта</typeparam>
    /// <param name="data">Объект</param>
    /// <returns>Статус добавления</returns>
    public bool AddObject<T>(object data) where T : DBDataAbstract
    {
        if (LevelController.ISTutorialStarted())
        {
            return false;
        }

        string action = string.Empty;
        int exec = -1;
        try
        {
            CheckandOpenCon();
            // An OID above 0 marks a row that is already stored, so it is updated. Otherwise the
            // row is inserted. The INSERT text ends with a last_insert_rowid select, so
            // ExecuteScalar returns the new OID. For example, a new object with OID 0 is inserted
            // as row 17, and a later call with the same object updates row 17.
            DBDataAbstract dataItem = data as DBDataAbstract;
            using (SqliteCommand cmd = dbcon.CreateCommand())
            {
                // The command is attached to the shared transaction, which is null when none is
                // open.
                cmd.Transaction = transaction;
                if (dataItem.OID > 0)
                {
                    exec = 1;
                    cmd.CommandText = SQLiteQueryHelper.BuildUpdateQuery<T>((T)data);
                    cmd.Prepare();
                    cmd.ExecuteNonQuery();
                }
                else
                {
                    exec = 0;
                    cmd.CommandText = SQLiteQueryHelper.BuildInsertQuery<T>(data as T);
                    cmd.Prepare();
                    dataItem.OID = Convert.ToInt32(cmd.ExecuteScalar());
                }
            }
        }
        catch (Exception e)
        {
            // Errors containing "Unable" are logged only the first time; later ones just return
            // false. Every other error is logged each time.
            if (e.Message.Contains(unable))
            {
                if (unableSended)
                {
                    return false;
                }

                unableSended = true;

                Debug.LogException(e);
            }
            else 
			{
				Debug.LogException(e);
			}
            return false;
        }
        return true;
    }

    /// <summary>
    /// Получить объект из базы через рефлексию
    /// </summary>
    /// <typeparam name="T">Вид объекта</typeparam>
    /// <param name="level">Уровень</param>
    /// <returns></returns>
    public List<T> GetObjects<T>(int level) where T : DBDataAbstract
    {
        if (LevelController.ISTutorialStarted())
        {
            return new List<T>();
        }

        // The result depends on the path: an empty list during the tutorial, one filled instance
        // per row on success, and null after an exception. Callers must handle both the empty list
        // and null.
        List<T> list = new List<T>();
        try
        {
            CheckandOpenCon();
            using (SqliteCommand cmd = dbcon.CreateCommand())
            {
                cmd.CommandText = SQLiteQueryHelper.BuildGetAllObjectsQuery<T>(level);
                cmd.Prepare();
                SqliteDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    // Activator needs a public parameterless constructor on T. Fill then reads the
                    // current row into the new instance.
                    T t = (T)Activator.CreateInstance(typeof(T));
                    t.Fill(reader);
                    list.Add(t);
                }
                reader.Dispose();
                return list;
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
        return null;
    }

    /// <summary>
    /// Удаляет объект со всеми зависимостями в базе данных
    /// </summary>
    /// <param name="o">Объект</param>
    /// <returns>Статус удаления</returns>
    public bool DeleteObject(object o)
    {
        if (LevelController.ISTutorialStarted())
        {
            return false;
        }

        try
        {
            CheckandOpenCon();
            using (SqliteCommand cmd = dbcon.CreateCommand())
            {
                // The delete is keyed on OID. The object must be a DBDataAbstract, or building the
                // query fails on the null cast.
                cmd.CommandText = SQLiteQueryHelper.BuildDeleteObjectQuery(o);
                cmd.Prepare();
                cmd.ExecuteNonQuery();
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return false;
        }
        return true;
    }


    /// <summary>
    /// Возвращает объект из таблицы DBParametrData
    /// </summary>
    /// <param name="paramId"></param>
    /// <returns></returns>
    public DBParametrData GetParamData(int paramId, int level)
    {
        if (LevelController.ISTutorialStarted())
        {
            return null;
        }

        try
        {
            CheckandOpenCon();
            using (SqliteCommand cmd = dbcon.CreateCommand())
            {
                // The two integers are concatenated into the SQL text. Only the first matching row
                // is read, and no match gives null.
                cmd.CommandText = "SELECT * FROM DBParametrData WHERE ParamID = " + paramId + " and level = " + level;
                cmd.Prepare();
                SqliteDataReader reader = cmd.ExecuteReader();
                if (reader.Read())
                {
                    // The reader is closed and disposed on both the found and the not-found paths
                    // before returning.
                    DBParametrData data = (DBParametrData)Activator.CreateInstance(typeof(DBParametrData));
                    data.Fill(reader);
                    reader.Close();
                    reader.Dispose();
                    return data;
                }
                reader.Close();
                reader.Dispose();
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return null;
        }
        return null;
    }


    /// <summary>
    /// Удаление базы
    /// </summary>
    public bool DropDB()
    {
        try
        {
            CheckandOpenCon();
            using (SqliteCommand cmd = dbcon.CreateCommand())
            {
                // These are the same statements as DROP_TABLES, run as one batch. The rows are
                // deleted but the tables remain.
                cmd.CommandText = "DELETE FROM DBAchievementData;" +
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
                cmd.Prepare();
                cmd.ExecuteNonQuery();
            }
            // The connection is closed only when no transaction is open, so an open transaction
            // keeps its connection.
            if (transaction == null) dbcon.Close();
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Проверяет подключение
    /// </summary>
    /// <returns></returns>
    public bool IsExistsAndFilled()
    {
        // This is true only if the connection exists and is open and the level-0 MAP_GENERATED
        // parameter row exists. GetParamData returns null during the tutorial, so this is false
        // then.
        return dbcon != null && (dbcon.State & ConnectionState.Open) != 0 && GetParamData(SaveController.MAP_GENERATED, 0) != null;
    }

    private void CloseDB()
    {
        if (dbcon != null && dbcon.State == ConnectionState.Open)
        {
			dbcon.Dispose();
            dbcon.Close();
        }
    }

    /// <summary>
    /// Init opens the database first and copies the file if needed. The copy check is then
    /// repeated, and the result is whether any DBParametrData row exists on level 0.
    /// </summary>
    public bool DBCreated() 
	{
        Init();

        string filepath = string.Format("{0}/{1}", Application.persistentDataPath, DB_NAME);

        if (!File.Exists(filepath))
        {
            Debug.Log("Database not in Persistent path");
            // если не существует, копируем из StreamingAssets
            WWW loadDB = new WWW("jar:file://" + Application.dataPath + "!/assets/" + DB_NAME);
            while (!loadDB.isDone) { }
            // then save to Application.persistentDataPath
            File.WriteAllBytes(filepath, loadDB.bytes);
            Debug.Log("Database written");
        }

        try 
		{
            return GetObjectsAny<DBParametrData>(0);
        } 
		catch(Exception ex) 
		{
            Debug.LogError(ex);
        }
        return false;
    }

    /// <summary>
    /// This reports whether the connection is currently open. The background commit closes the
    /// connection, so it becomes false once a commit finishes.
    /// </summary>
    public bool SavingNow() {
        return dbcon != null && dbcon.State == ConnectionState.Open;
    }
}
