/*
 * Lists integer keys that identify each saved value. The trailing comments name the type stored
 * under each key.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SaveController : Singleton<SaveController>
{
    /// <summary>
    /// Keys are mostly spaced 100 apart, leaving room for related values in between, such as
    /// ENERGY_BONUS at 650 or QUEST_DATA_GUID at 2350.
    /// </summary>
    public const int CRYSTALS_COUNT = 100;
    public const int MONEY_COUNT = 200;

    

    /// <summary>
    /// Every key must be distinct, because two names sharing a number would address the same stored
    /// value.
    /// </summary>
    public const int DEATH_RES_TIME = 300; //int
    public const int DEATH_DEATHTIME = 400; //int
    public const int DEATH_IS_DEATH = 500; //bool
    public const int ENERGY_CONTROLLER = 600; //float
    public const int ENERGY_BONUS = 650;
    public const int FOOD_CONTROLLER = 700; //float
    public const int HP_CONTROLLER = 800; //float
    public const int PLAYER_CONTROLLER_POSITION_X = 900; //float
    public const int PLAYER_CONTROLLER_POSITION_Y = 1000; //float
    public const int SLEEP_CONTROLLER_SLEEPTIME = 1100; //float
    public const int SLEEP_CONTROLLER_SLEEPING_IN_HOUSE = 1200; //bool
    public const int INVENTORY_ITEMS_CHEST_ITEMS = 1300; //CellNList
    public const int INVENTORY_ITEMS_INVENTORY_ITEM = 1400; //CellNList
    public const int INVENTORY_BLOCK_DATA = 1450; //CellNList
    public const int INVENTORY_ITEMS_KEYS = 1500; //HashSet<int>
    public const int WEAR_CONTROLLER_WEAR_STATES1 = 1900; //WearState
    public const int UPGRADER1 = 2000;//CellNList
    public const int MAP_GENERATED = 2100; //bool-int(1-true 0-false)
    public const int ROLLBALLS_COUNT = 2200; //int
    public const int QUEST_DATA = 2300;//CellNList
    public const int QUEST_DATA_GUID = 2350;//CellNList
    public const int CAN_RESP_FREE = 3000; //bool-int
    public const int DATA_OF_SET_ACCESSORY = 3100; //DataOfSetAccessoris
    public const int TIME_OF_LAST_ADVIDEO = 3200;//DateTime
    /// <summary>
    /// BONUS_ITEMS_1 and BONUS_ITEMS_2 sit just above BONUS_DATA at 3300, so the numbers in that
    /// block are not in name order.
    /// </summary>
    public const int BONUS_ITEMS_1 = 3301; //CellNList
    public const int BONUS_ITEMS_2 = 3302; //CellNList
    public const int BONUS_DATA = 3300; //ItemsInGameBonusAfterDeath
    public const int ITEMS_SELLED = 4000; //CellNList
    public const int TIME_OF_LAST_ADVIDEO_SLEEP = 4100;//DateTime
    public const int AD_TIMER_IN_DONAT_WINDOW = 4200; //DateTime
    public const int FRAME_TUTORIAL_SHOWED = 4300; //bool;
    public const int UNLIM_ENERGY = 4400;//float
    public const int COLLECTIONS_DATA = 4500; //CellNList

    public const int BAG_DATA = 4600;//CellNList
    public const int ACTIONS_DATA = 4700;//CellNList

    public const int PORTAL_DATA = 4900;//CellNList
    public const int MIGRATED_FROM_SQO = 5000;
    /// <summary>
    /// CUR_VERSION is a static field, not a const, so its value can be changed at runtime, unlike
    /// the other keys.
    /// </summary>
    public static int CUR_VERSION = 5100;
    public const int START_GAME_VERSION = 4800;//int
    public const int LOCATION_ID = 5200;//int

    public const int ACTION_WELCOME = 5400;
    public const int ACTION_WEEK = 5401; 

    public const int TASKLOCATION = 5500;//CellNList

}
