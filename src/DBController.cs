/*
 * Persists game state to the SQLite store through SQLiteController and migrates old SQO saves into
 * it. InitDB opens both stores once; when only the old one has data, DBToDBMigration copies
 * blocks, achievements, boxes, enemies, keys, portals, stones, items and parameters inside one
 * transaction, and then the old store is closed. Gameplay code queues block deletions, changed
 * block positions and object deletions in the pending lists, and Save and SaveOnExit flush those
 * queues. Save, SaveFull and SaveOnExit each ask every game controller to write its own state. The
 * autoSavingNow flag marks a save in progress: AutoSaveForce waits on it and OnApplicationPause
 * skips its save while it is set.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using System.Xml.Serialization;
using System;

using System.Linq;
using NorbeLor.EnemyObject.MoveBlock;
using NorbeLor.EnemyObject.Thicket;
using NorbeLor.Gates;
using NorbeLor.Tunnel;
using NorbeLor.Spikes;
using NorbeLor.EnemyObject.Idol;
using factoryFramework.database;

public class DBController : Singleton<DBController>
{
	public bool ClearOnStart;

	/// <summary>
	/// Set by the first InitDB call, so any later call returns at once.
	/// </summary>
	private bool inited;

	/// <summary>
	/// Numeric forms of the stored and running app versions, set by SaveCurrentVersion when a
	/// stored record exists; dots are removed, so "1.2.3" becomes 123.
	/// </summary>
	public static int PRE_VERSION;
	public static int CUR_VERSION;

	public bool autoSavingNow;

	bool debugstop = false;

	public bool pauseTest;

	/// <summary>
	/// Cached START_GAME_VERSION record, filled on first use by CheckVersion.
	/// </summary>
	private DBParametrData versionData;

	/// <summary>
	/// A chunk holds 4 by 5 cells, which gives the 20-entry cell array in ChunkData.
	/// </summary>
	public const int CHUNK_SIDE_SIZEX = 4;
	public const int CHUNK_SIDE_SIZEY = 5;
	public const int CHUNK_COUNT_X = 13;
	public const int CHUNK_COUNT_Y = 18;

	public const int PARAMKEY_ENERGY_HP = SaveController.ENERGY_CONTROLLER;
	public const int PARAMKEY_BONUS_IG = SaveController.ENERGY_BONUS;
	public const int PARAMKEY_FOOD_HP = SaveController.FOOD_CONTROLLER;
	public const int PARAMKEY_PLAYER_HP = SaveController.HP_CONTROLLER;
	public const int PARAMKEY_UNLIM_ENERGY = SaveController.UNLIM_ENERGY;

	/// <summary>
	/// Pending work flushed by Save and SaveOnExit, which clear all three lists afterwards: queued
	/// blocks are deleted, changed positions are rewritten from the live map, and other objects are
	/// deleted only if their OID is above zero.
	/// </summary>
	public List<DBDataUBlock> deleteBlocksInNext = new List<DBDataUBlock>();
	public List<DBDataAbstract> deleteObjectsInNext = new List<DBDataAbstract>();
	public List<Vector2> changeBlocksInNext = new List<Vector2>();

	/// <summary>
	/// Registers this object as the shared Singleton instance as soon as it is constructed.
	/// </summary>
	public DBController ()
	{
		Instance = this;
	}

	/// <summary>
	/// Opens the old SQO store and then the SQLite store, yielding a frame between steps. An SQO
	/// failure only disables migration. An SQLite failure is logged and ends the coroutine before
	/// migration and before the SQO store is closed.
	/// </summary>
	public IEnumerator InitDB ()
	{
		if (inited)
			yield break;

		inited = true;

		bool sqoReady = true; // если SQO не удалось открыть - не страшно, переносить не нужно

		try
		{
			sqoReady = Singleton<SQOController>.Instance.DBInit();
		}
		catch (Exception e)
		{
			Debug.LogException(e);
			sqoReady = false;
		}

		yield return null;

		try
		{
			Singleton<SQLiteController>.Instance.Init();
		}
		catch (Exception e)
		{
			Debug.LogException(e);
			yield break;
		}

		yield return null;
		bool closeSQOMigrated = false;

		// Migration needs the old store opened and filled and the SQLite store still empty, so a
		// SQLite store that already has data is never dropped by it.
		if (sqoReady && Singleton<SQOController>.Instance.IsExistsAndFilled() && !Singleton<SQLiteController>.Instance.IsExistsAndFilled())
		{
			// миграция БД
			yield return DBToDBMigration();

			// Закрываем SQO с удалением
    		closeSQOMigrated = true;
		}

    	// Errors while closing the old store are swallowed.
    	try
    	{
    		Singleton<SQOController>.Instance.Close(closeSQOMigrated);
    	}
		catch (Exception)
		{
    	}
    }

	/// <summary>
	/// Fires OnNewVersionStart when the running version is newer than the stored CUR_VERSION
	/// record, and keeps that record current; does nothing during the tutorial.
	/// </summary>
	public void SaveCurrentVersion() {
		if(LevelController.ISTutorialStarted())
		{
			return;
		}
		DBParametrData curVersionData = GetParamData(SaveController.CUR_VERSION, 0);

		if (curVersionData != null) {
			// Example: stored "1.2.9" gives 129 and running "1.3.0" gives 130, so the notice fires
			// and the record is overwritten. Any character other than digits and dots makes
			// int.Parse throw.
			PRE_VERSION = ParseVersion (curVersionData.StringValue);
			CUR_VERSION = ParseVersion (Application.version);

			if (PRE_VERSION < CUR_VERSION) {
				SocialWindowsController.instance.OnNewVersionStart();
				curVersionData.StringValue = Application.version.ToString();
				AddObject<DBParametrData>( curVersionData);
			}
		} else {
			// With no stored record, the running version is saved, and the notice fires when it
			// differs from GetGameVersion. If that record is created now, a version of 1350 or
			// more matches it, while a smaller one is stored as 0 and so differs.
			AddObject<DBParametrData>(new DBParametrData(SaveController.CUR_VERSION, 0) { StringValue = Application.version.ToString() } );
			if(ParseVersion(Application.version.ToString())!=GetGameVersion())
				SocialWindowsController.instance.OnNewVersionStart();
		}
	}

	/// <summary>
	/// Rebuilds the SQLite store from SQO data in one transaction. The target is dropped first,
	/// every chunk cell becomes its own block row, and each other category is copied with a frame
	/// yield between categories.
	/// </summary>
	IEnumerator DBToDBMigration()
	{
		// Выполняем перенос данных в HARDCORE режиме!

		int stage = 0;

		StartTransaction();

		Singleton<SQLiteController>.Instance.DropDB();

		var chunks = Singleton<SQOController>.Instance.GetAllObjects<ChunkData>();
		var newBlocks = new List<DBDataUBlock>();
		int count = 0;

		foreach (ChunkData c in chunks)
		{
			for (int y = 0; y < CHUNK_SIDE_SIZEY; y++)
			{
				for (int x = 0; x < CHUNK_SIDE_SIZEX; x++)
				{
					// Index x * CHUNK_SIDE_SIZEY + y walks the 20 cells column by column; cell (2,
					// 3) is index 13.
					var cell = c.cells[x * CHUNK_SIDE_SIZEY + y];

					var block = new DBDataUBlock(LevelController.currentLevel);
					block.PositionY = cell.PositionY;
					block.PositionX = cell.PositionX;

					// Filled cells keep only position and diggability. Any other cell is read as
					// an empty cell, forced non-diggable and typed EMPTY, and its flags and random
					// sprites are carried over.
					if (cell is DBDataFilledBlock)
					{
						block.IsDigable = cell.IsDigable;

					}
					else
					{
						var emptyBlock = cell as DBDataEmptyBLock;

						block.IsDigable = false;

						block.BlockType = BlockType.EMPTY;

						block.Flags = emptyBlock.Flags;
						block.RndSprites = emptyBlock.RndSprites;
					}

					newBlocks.Add(block);
				}
			}
			// Yields after chunks 0, 2, 4 and so on, spreading the conversion over frames.
			if (count %2==0)
				yield return null;
			count++;
		}


		// Blocks are written only after every chunk has been converted.
		foreach (DBDataUBlock block in newBlocks)
		{
			Singleton<SQLiteController>.Instance.AddObject<DBDataUBlock>(block);
		}

		yield return null;

		// Перенос ачивок
		stage = 1;

		{
			var sqoList = Singleton<SQOController>.Instance.GetAllObjects<DBAchievementData>();
			
			foreach (DBAchievementData data in sqoList)
			{
				if (data != null)
				{
					// The OID is reset to -1 before re-adding, so the record keeps no identifier
					// from the old store; this class treats an OID above zero as the mark of a
					// stored object.
					data.OID = -1;
					AddObject<DBAchievementData>( data);
				}
			}
		}

		yield return null;

		// Перенос коробок
		stage = 2;

		{
			var sqoList = Singleton<SQOController>.Instance.GetAllObjects<DBDataBox>();
			
			foreach (DBDataBox data in sqoList)
			{
				if (data != null)
				{
					data.OID = -1;
					AddObject<DBDataBox>( data);
				}
			}
		}

		yield return null;

		// Перенос врагов
		stage = 3;

		{
			var sqoList = Singleton<SQOController>.Instance.GetAllObjects<DBDataEnemy>();
			
			foreach (DBDataEnemy data in sqoList)
			{
				if (data != null)
				{
					data.OID = -1;
					AddObject<DBDataEnemy>( data);
				}
			}
		}

		stage = 4;
		yield return null;

		// Перенос ключей
		{
			var sqoList = Singleton<SQOController>.Instance.GetAllObjects<DBDataKey>();
			
			foreach (DBDataKey data in sqoList)
			{
				if (data != null)
				{
					data.OID = -1;
					AddObject<DBDataKey>( data);
				}
			}
		}

		yield return null;

		// Перенос портала
		stage = 5;
		{
			var sqoList = Singleton<SQOController>.Instance.GetAllObjects<DBDataPortal>();
			
			foreach (DBDataPortal data in sqoList)
			{
				data.OID = -1;
				// Portals get no rows of their own: each one is wrapped in a PORTAL_DATA parameter
				// for the current level, together with its type name.
				var portalData = new DBParametrData(SaveController.PORTAL_DATA, LevelController.currentLevel);
				portalData.SetObjectContinedObject(data, typeof(DBDataPortal).ToString());
				AddObject<DBParametrData>( portalData);
			}
		}

		yield return null;

		// Перенос камней
		stage = 6;
		{
			var sqoList = Singleton<SQOController>.Instance.GetAllObjects<DBDataStone>();
			
			foreach (DBDataStone data in sqoList)
			{
				if (data != null)
				{
					data.OID = -1;
					AddObject<DBDataStone>( data);
				}
			}
		}

		yield return null;

		// Перенос useable
		stage = 7;
		{
			var sqoList = Singleton<SQOController>.Instance.GetAllObjects<DBDataUseableItem>();
			
			foreach (DBDataUseableItem data in sqoList)
			{
				if (data != null)
				{
					data.OID = -1;
					AddObject<DBDataUseableItem>( data);
				}
			}
		}

		yield return null;

		// Перенос items
		stage = 8;
		{
			var sqoList = Singleton<SQOController>.Instance.GetAllObjects<DBDateItem>();
			
			foreach (DBDateItem data in sqoList)
			{
				if (data != null)
				{
					data.OID = -1;
					AddObject<DBDateItem>( data);
				}
			}
		}

		yield return null;

		// Перенос параметров
		stage = 9;
		{
			var sqoList = Singleton<SQOController>.Instance.GetAllObjects<DBParametrData>();
			
			foreach (DBParametrData data in sqoList)
			{
				if (data != null)
				{
					data.OID = -1;

					// Обычная коллекция
					if (data.paramid == SaveController.COLLECTIONS_DATA)
					{
						var oldData = data;
						// Collection parameters hold the dictionary-based DBDataCollection and are
						// rewritten as DBDataSQLiteCollection, with shelf states converted by
						// CollectionController.ConvertShelfStates.
						var sqoCollection = (DBDataCollection)data.ObjectValue;
						var newCollection = new DBDataSQLiteCollection();
						newCollection.CollectionCollected = sqoCollection.CollectionCollected;
						newCollection.NewItems = sqoCollection.NewItems;
						newCollection.oldItems = sqoCollection.oldItems;
						newCollection.CollectionsShelftStates = CollectionController.ConvertShelfStates(sqoCollection.CollectionsShelftStates);

						oldData.SetObjectContinedObject(newCollection, typeof(DBDataSQLiteCollection).ToString());

						AddObject<DBParametrData>( oldData);
					}
					else
					{
						// The old MAP_GENERATED record is dropped because a fresh one, set to
						// true, is written after every category.
						if (data.paramid == SaveController.MAP_GENERATED)
						{
							continue;
						}

						if (data.ObjectValue != null)
						{
							// Other object values are stored again under their runtime type name.
							data.SetObjectContinedObject(data.ObjectValue, data.ObjectValue.GetType().ToString());
						}

						AddObject<DBParametrData>( data);
					}
				}
			}
		}

		// Указать, что перенос завершен!
		Singleton<SQLiteController>.Instance.AddObject<DBParametrData>( new DBParametrData(SaveController.MAP_GENERATED, LevelController.currentLevel) { BoolValue = true });

		// Commits without the GC option and collects garbage, then waits until SQLiteController
		// stops committing, so InitDB resumes only after the data is written.
		FinishTransaction(false);

		System.GC.Collect();

		while (SQLiteController.Commiting)
			yield return null;	
	}

	public void StartAutoSave ()
	{
		StartCoroutine("AutoSave");
	}

	/// <summary>
	/// Loops forever. Every 10 seconds it runs Save, unless DogBehaviour is in the Dig state, a
	/// loading screen is up or the tutorial is running; in that case it retries after 1 second, or
	/// after 5 seconds during the tutorial.
	/// </summary>
	IEnumerator AutoSave ()
	{
		float waitPause = 10;
		while (true) {
			yield return new WaitForSeconds(waitPause);

			if (!(DogBehaviour.instance.state == MovementState.Dig || LoadingScreen.IS_LOADING_NOW || LevelController.ISTutorialStarted()))
			{
			
				// Set before Save so that AutoSaveForce and OnApplicationPause see a save in
				// progress; Save clears it once the commit has finished.
				autoSavingNow = true;
			
				yield return Save ();
				waitPause = 10;
			}else{
				waitPause = LevelController.ISTutorialStarted() ? 5 : 1f;
			}
		}
	}

	/// <summary>
	/// Waits until autoSavingNow clears, then stops every coroutine on this component, the AutoSave
	/// loop included, and runs Save between its own transaction calls. It ends by opening a new
	/// transaction, which stays open on return, and AutoSave stays stopped until StartAutoSave is
	/// called again.
	/// </summary>
	public IEnumerator AutoSaveForce ()
	{
		if (autoSavingNow)
			Debug.Log("Ждем прошлое сохранение");

		while (Singleton<DBController>.Instance.autoSavingNow)
			yield return 0;

		StopAllCoroutines();

		StartTransaction();

		yield return Save();

		FinishTransaction(false);

		StartTransaction();
	}

	public bool GetObjectsAny<T>(int level) where T : DBDataAbstract
	{
		return Singleton<SQLiteController>.Instance.GetObjectsAny<T>(level);
	}

	public List<T> GetObjects<T>(int level) where T : DBDataAbstract
	{
		return Singleton<SQLiteController>.Instance.GetObjects<T>(level);
	}

	public DBParametrData GetParamData(int param, int level = 0)
	{
		return Singleton<SQLiteController>.Instance.GetParamData(param, level);
	}

	/// <summary>
	/// Returns the object's OID as it stands after SQLiteController has added it.
	/// </summary>
	public int AddObject<T>(T data, bool category = false) where T : DBDataAbstract
	{
		Singleton<SQLiteController>.Instance.AddObject<T>(data);
		return data.OID;
	}

	public void DeleteObject (object obj)
	{
		Singleton<SQLiteController>.Instance.DeleteObject(obj);
	}

	/// <summary>
	/// Erases all PlayerPrefs and the SQLite data; any exception is logged and swallowed, so the
	/// caller gets no failure signal.
	/// </summary>
	public void DropDB (bool fromPausePanel = false)
	{
		try
		{
			PlayerPrefs.DeleteAll();
			Singleton<SQLiteController>.Instance.DropDB();
		}
		catch (Exception e)
		{
			Debug.LogException(e);
		}
	}

	/// <summary>
	/// An argument typed as a block lands here, and its entry is later deleted without an OID
	/// check; other objects go through the overload below, which ignores null.
	/// </summary>
	public void AddToDeletableList (DBDataUBlock v)
	{
		deleteBlocksInNext.Add(v);
	}

	public void AddToDeletableList (DBDataAbstract v)
	{
		if (v == null)
			return;

		deleteObjectsInNext.Add(v);
	}

	/// <summary>
	/// Duplicate positions are ignored, so each cell is rewritten at most once per flush; the
	/// block's current data is read from the map at save time.
	/// </summary>
	public void AddToChangeList (Vector2 v)
	{
		if (changeBlocksInNext.Any(d => d.x == v.x && d.y == v.y))
			return;

		changeBlocksInNext.Add(v);
	}
	/// <summary>
	/// Hands its caller an integer at each step, rising from 90 to 95 between controller saves, and
	/// passes the full-save flag to several controllers. It opens no transaction and leaves the
	/// pending lists alone. It restores the old time scale, yields 95 another 100 times, then
	/// updates the map's top collider info, writes a MAP_GENERATED record for level 0 and forces
	/// the time scale to 1.
	/// </summary>
	public IEnumerator<int> SaveFull ()
	{
		autoSavingNow = true;
		
		int exceptionCount = 0;

		yield return 90;

		float oldTimescale = Time.timeScale;

		Singleton<ItemsController>.Instance.SaveFull();
		yield return 91;

		Singleton<BagController>.Instance.Save(true);

		Singleton<LevelController>.Instance.Save();

		yield return 91;

		yield return 91;

		Singleton<CollectionController>.Instance.Save(true);
		yield return 91;
		Singleton<MoneyController>.Instance.Save();
		yield return 91;

		Singleton<CrystalController>.Instance.Save();

		RollController.instance.NewSave();

		yield return 92;
		Singleton<FoodController>.Instance.Save();
		yield return 92;

		Singleton<DeathContoller>.Instance.NewSave();
		yield return 92;

		Singleton<EnergyController>.Instance.Save();
		yield return 93;
		Singleton<HealthController>.Instance.Save();
		yield return 93;
		Singleton<SleepController>.Instance.Save();

		yield return 94;

		EnemiesController.Instance.NewSave(true);
		yield return 94;
		Singleton<UseableItemController>.Instance.Save();

		yield return 95;
		Singleton<StonesController>.Instance.Save(true);
		yield return 95;
		Singleton<ChestController>.Instance.Save();
		yield return 95;
		Singleton<InventoryItemsController>.Instance.Save(true);
		yield return 95;
		Singleton<PortalController>.Instance.Save();

		yield return 95;

		TunnelsController.Instance.Save();
		yield return 95;
		MoveBlock.SaveAll();
		yield return 95;
		ThicketBehaviour.SaveAll();
		yield return 95;
		GateManager.Instance.Save();
		yield return 95;
		SpikesBehaviour.SaveAll();
		yield return 95;
		IdolBehaviour.SaveAll();

		AchievementsController.instance.Save();

		if (DailyBonusController.instance != null)
		{
			DailyBonusController.instance.Save();
		}

		FrameTutorialController.Instance.Save();
		SpecialActionsController.SaveStatic();

		yield return 95;

		Time.timeScale = oldTimescale;

		int s=0;
		while (s<100) {
			yield return 95;
			s++;
		}

		MapController.Instance.UpdateTopCollidersInfo();
		AddObject<DBParametrData>(new DBParametrData(SaveController.MAP_GENERATED, 0));

		Time.timeScale = 1f;

		autoSavingNow=false;
	}

	/// <summary>
	/// Opens a transaction, flushes the pending lists, then saves the controllers in a fixed order,
	/// yielding a frame between groups. It commits with the GC option and waits for the commit
	/// before clearing autoSavingNow.
	/// </summary>
	public IEnumerator Save ()
	{
		StartTransaction();
		
		int exceptionCount = 0;
		float oldTimescale = Time.timeScale;

		if (deleteBlocksInNext.Any())
		{
			for (int i = 0; i < deleteBlocksInNext.Count; i++)
			{
				if (deleteBlocksInNext[i] != null && deleteBlocksInNext[i] != null)
				{
					DeleteObject(deleteBlocksInNext[i]);
				}
			}
		}

		for (int i = 0; i < changeBlocksInNext.Count; i++)
		{
			// Each queued position is resolved to its live block through MapController.getBC, and
			// the block's Element is written again.
			var bc = MapController.getBC(changeBlocksInNext[i]);
			if (bc.IsTopDoor)
			{
				AddObject<DBDataUBlock>(bc.Element);

			}
			else
			{
				AddObject<DBDataUBlock>(bc.Element);
			}
		}

		for (int i = 0; i < deleteObjectsInNext.Count; i++)
		{
			try
			{
				// Objects with an OID of zero or less were never stored and are skipped; a failing
				// delete is logged so the rest of the list still runs.
				if (deleteObjectsInNext[i].OID > 0)
				{
					DeleteObject(deleteObjectsInNext[i]);
				}
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		// The lists are cleared even when a delete failed, so a failed entry is not retried.
		deleteBlocksInNext.Clear();
		deleteObjectsInNext.Clear();
		changeBlocksInNext.Clear();

		yield return null;

		Singleton<ItemsController>.Instance.Save();
		Singleton<CollectionController>.Instance.Save();

		yield return null;

		Singleton<BagController>.Instance.Save();

		Singleton<LevelController>.Instance.Save();

		Singleton<MoneyController>.Instance.Save();

		Singleton<CrystalController>.Instance.Save();
		RollController.instance.NewSave();

		Singleton<FoodController>.Instance.Save();

		Singleton<DeathContoller>.Instance.NewSave();
		Singleton<EnergyController>.Instance.Save();
		Singleton<HealthController>.Instance.Save();

		Singleton<SleepController>.Instance.Save();

		EnemiesController.Instance.NewSave(false);
		Singleton<UseableItemController>.Instance.Save();

		Singleton<StonesController>.Instance.Save();
		Singleton<ChestController>.Instance.Save();
		Singleton<InventoryItemsController>.Instance.Save();
		Singleton<PortalController>.Instance.Save();

		Singleton<PlayerController>.Instance.NewSave();

		Singleton<ScareController>.Instance.Save();
		Singleton<LightController>.Instance.Save();
		Singleton<WearController>.Instance.Save();

		AchievementsController.instance.Save();

		Singleton<MapController>.Instance.SaveDino();

		Singleton<TaskLocationController>.Instance.Save();

		SpecialActionsController.SaveStatic();

		MoveBlock.SaveAll();

		if (DailyBonusController.instance != null)
		{
			DailyBonusController.instance.Save();
		}

		Singleton<FrameTutorialController>.Instance.Save();

		yield return null;

		FinishTransaction(true);

		while (SQLiteController.Commiting)
			yield return null;

		autoSavingNow = false;
	}

	/// <summary>
	/// Synchronous form of Save, used on app pause. It calls Map.FixSaveOnDig first, flushes the
	/// pending lists, and saves the controllers without any frame yields. It then commits without
	/// the GC option and without waiting for the commit.
	/// </summary>
	public void SaveOnExit()
	{
		Singleton<Map>.Instance.FixSaveOnDig();

		StartTransaction();

		if (deleteBlocksInNext.Any())
		{
			foreach (var v in deleteBlocksInNext)
			{
                if (v != null)
                {
				    DeleteObject(v);
                }

			}
		}


		foreach (var v in changeBlocksInNext)
		{
			var bc = MapController.getBC(v);
			if (bc.IsTopDoor)
			{
				AddObject<DBDataUBlock>(bc.Element);

			}
			else
			{
				AddObject<DBDataUBlock>(bc.Element);
			}
		}
			
		foreach (var v in deleteObjectsInNext)
		{
			try
			{
				if (v.OID > 0)
				{
                    if (v == null)
                    {
                        continue;
                    }
					DeleteObject(v);

					// After deletion the OID becomes -1, so the object fails the OID > 0 test if
					// it is queued again.
					v.OID = -1;
				}
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		deleteBlocksInNext.Clear();
		deleteObjectsInNext.Clear();
		changeBlocksInNext.Clear();

		Singleton<ItemsController>.Instance.Save(true);
		
		Singleton<BagController>.Instance.Save();
		
		Singleton<CollectionController>.Instance.Save();
		
		
		Singleton<MoneyController>.Instance.Save();
		
		Singleton<LevelController>.Instance.Save();
		
		
		Singleton<CrystalController>.Instance.Save();
		
		
		if (RollController.instance != null)
		{
			RollController.instance.NewSave();
		}
		
		Singleton<FoodController>.Instance.Save();
		
		Singleton<DeathContoller>.Instance.NewSave();
		
		Singleton<EnergyController>.Instance.Save();
		
		Singleton<HealthController>.Instance.Save();
		Singleton<SleepController>.Instance.Save();
		EnemiesController.Instance.NewSave(false);
		Singleton<UseableItemController>.Instance.Save();
		Singleton<StonesController>.Instance.Save();
		Singleton<ChestController>.Instance.Save();
		Singleton<InventoryItemsController>.Instance.Save();
		Singleton<PortalController>.Instance.Save();

		Singleton<PlayerController>.Instance.NewSave();
		AchievementsController.instance.Save();


		Singleton<PlayerController>.Instance.NewSave();


		Singleton<ScareController>.Instance.Save();
		Singleton<LightController>.Instance.Save();
		Singleton<WearController>.Instance.Save();
		Singleton<FrameTutorialController>.Instance.Save();

		Singleton<TaskLocationController>.Instance.Save();

		Singleton<MapController>.Instance.SaveDino();
		SpecialActionsController.SaveStatic();

		IdolBehaviour.SaveAll();
		MoveBlock.SaveAll();
		ThicketBehaviour.SaveAll();

		if (DailyBonusController.instance != null)
		{
			DailyBonusController.instance.Save();
		}

		autoSavingNow = false;

		FinishTransaction(false);
	}

	/// <summary>
	/// Reads XML into T. DTD processing is prohibited and no resolver is set, so a document
	/// containing a DTD throws instead of being read.
	/// </summary>
	public static object DeserializeObject<T> (string toDeserialize)
	{
		XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));


		StringReader textReader = new StringReader(toDeserialize);
		XmlReader xmlReader = XmlReader.Create(textReader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null });
		return xmlSerializer.Deserialize(xmlReader);
	}

	public static object DeserializeObject(string toDeserialize, Type type)
	{
		// For a type known only at run time; string and float are passed as extra types the
		// serializer may meet.
		XmlSerializer xmlSerializer = new XmlSerializer(type, new Type[] {type, typeof(string), typeof(float)} );
			
		StringReader textReader = new StringReader(toDeserialize);
		XmlReader xmlReader = XmlReader.Create(textReader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null });
		return xmlSerializer.Deserialize(xmlReader);
	}

	public static string SerializeObject<T> (T toSerialize)
	{
		// Writes the object as XML text through a StringWriter, with T, string and float
		// registered as types.
		XmlSerializer xmlSerializer = new XmlSerializer(typeof(T), new [] {typeof(T), typeof(string), typeof(float)} );
		StringWriter textWriter = new StringWriter();
		xmlSerializer.Serialize(textWriter, toSerialize);
		return textWriter.ToString();
	}

	public static string SerializeObject(object toSerialize, Type type)
	{
		XmlSerializer xmlSerializer = new XmlSerializer(type);
		StringWriter textWriter = new StringWriter();
		xmlSerializer.Serialize(textWriter, toSerialize);
		return textWriter.ToString();
	}

	/// <summary>
	/// Only on pause, this runs SaveOnExit, unless the tutorial is running, MapController is
	/// missing, a save or commit is in progress or a loading screen is up. Resuming does nothing.
	/// </summary>
	void OnApplicationPause(bool pause)
	{
		if(LevelController.ISTutorialStarted())
		{
			return;
		}

		if (pause)
		{
			if (Singleton<MapController>.Instance == null)
				return;

			if (autoSavingNow)
				return;

			if (LoadingScreen.IS_LOADING_NOW)
				return;

			if (SQLiteController.Commiting)
				return;

			SaveOnExit();
		}
	}

	public void StartTransaction()
	{
		Singleton<SQLiteController>.Instance.BeginTransaction();
	}

	public void FinishTransaction(bool withGC)
	{
		Singleton<SQLiteController>.Instance.CommitTransaction(withGC);
	}
	
	private void CheckVersion()
	{
		if(versionData != null)
			return;
		
		versionData = Singleton<DBController>.Instance.GetParamData(SaveController.START_GAME_VERSION, 0);
		
		if (versionData == null)
		{
			versionData = new DBParametrData(SaveController.START_GAME_VERSION, 0);
			var vValue = Application.version.Trim();
			vValue = vValue.Replace(".", string.Empty);
			int value = int.Parse(vValue);
			if(value < 1350)
				versionData.IntValue = 0;
			else
				versionData.IntValue = value;
							
			AddObject<DBParametrData>(versionData);
		}
	}
	
	private int ParseVersion(string version)
	{
		version = version.Trim();
		version = version.Replace(".", string.Empty);
		int value = int.Parse(version);
		return value;
	}
	
	
	public int GetGameVersion()
	{
		// Recurses at most once, because CheckVersion leaves versionData set, whether loaded or
		// newly created.
		if(versionData == null)
		{
			CheckVersion();
			return GetGameVersion();
		}
		
		return versionData.IntValue;
	}

    public bool DbCreated()
    {
        return Singleton<SQLiteController>.Instance.DBCreated();
    }

    public static bool SavingNow()
    {
        // False when either singleton instance is missing; otherwise true while SQLiteController
        // reports saving or an auto save runs.
        return Singleton<SQLiteController>.Instance != null && Singleton<DBController>.Instance != null && (Singleton<SQLiteController>.Instance.SavingNow() || Singleton<DBController>.Instance.autoSavingNow);
    }
}
