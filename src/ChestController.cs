using System.Collections.Generic;
using System.Linq;
using ExEvent;
using factoryFramework.database;
using UnityEngine;

/// <summary>
/// Boxes and keys of the current location: loads them from the save when the location stands,
/// saves them, and knows the key prefabs, the box sprites and the top chest window. The hint over
/// a box is shown until the player has opened a box.
/// </summary>
public class ChestController : Singleton<ChestController>
{
    public static bool showBoxHint = true;

    public ChestWindowController chestWindow;

    public BoxBehaviour boxPrefab;

    public KeyBehaviour[] keysPrefabs;

    // Indexed by (int)BoxTypes.
    public Sprite[] closedBoxSprites;
    public Sprite[] openedBoxSprites;

    private List<BoxBehaviour> boxes = new List<BoxBehaviour>();

    // Keys lying on the map, saved as DBDataKey.
    private List<KeyBehaviour> keys = new List<KeyBehaviour>();

    public ChestController()
    {
        Instance = this;
    }

    public IEnumerable<KeyBehaviour> KeysPrefabs
    {
        get { return keysPrefabs ?? new KeyBehaviour[0]; }
    }

    [ExEventHandler(typeof(ApplicationEvents.InitByLocation))]
    public void InitByLocation(ApplicationEvents.InitByLocation e)
    {
        Load();
    }

    private void Load()
    {
        boxes.Clear();
        keys.Clear();
        if (LevelController.ISTutorialStarted())
        {
            return;
        }

        foreach (DBDataBox data in Singleton<DBController>.Instance.GetObjects<DBDataBox>(LevelController.currentLevel))
        {
            BoxBehaviour box = Instantiate(boxPrefab, transform);
            box.gameObject.SetActive(true);
            box.Load(data);
            boxes.Add(box);
        }

        foreach (DBDataKey data in Singleton<DBController>.Instance.GetObjects<DBDataKey>(LevelController.currentLevel))
        {
            KeyBehaviour prefab = KeysPrefabs.FirstOrDefault(k => k.ItemGUIDString == data.Guid);
            if (prefab == null || Singleton<InventoryItemsController>.Instance.CheckKey(prefab))
            {
                Singleton<DBController>.Instance.AddToDeletableList(data);
                continue;
            }

            SpawnKey(prefab, new Vector2(data.PositionX, data.PositionY), data);
        }
    }

    /// <summary>
    /// A key lying loose on the map, saved with the location until it is picked up.
    /// </summary>
    public void SpawnKey(KeyBehaviour prefab, Vector2 position, DBDataKey data)
    {
        KeyBehaviour key = Instantiate(prefab, transform);
        key.data = data;
        key.Load(position);
        key.gameObject.SetActive(true);
        key.SetIsContainedFalse(true, false);
        key.SetState(ItemBehaviour.ItemState.Free);
        keys.Add(key);
    }

    /// <summary>
    /// A new box buried in the cell; it holds the next key, if one is left.
    /// </summary>
    public void SpawnBox(Vector2 cell)
    {
        BoxBehaviour box = Instantiate(boxPrefab, transform);
        box.gameObject.SetActive(true);
        KeyBehaviour key = GetNextKey();
        box.Load(cell.x, cell.y, key == null ? null : key.ItemGUIDString, new DBDataBox());
        boxes.Add(box);
    }

    public void Save()
    {
        boxes.RemoveAll(b => b == null);
        foreach (BoxBehaviour box in boxes)
        {
            box.Save();
        }

        keys.RemoveAll(k => k == null);
        foreach (KeyBehaviour key in keys)
        {
            if (key.data != null)
            {
                key.Save();
            }
        }
    }

    public Sprite GetSpriteForBox(BoxTypes type, bool opened)
    {
        Sprite[] sprites = opened ? openedBoxSprites : closedBoxSprites;
        int index = Mathf.Clamp((int)type, 0, sprites.Length - 1);
        return sprites[index];
    }

    public void OnChestOpen()
    {
        showBoxHint = false;
    }

    public void DeleteBoxFromList(BoxBehaviour box)
    {
        boxes.Remove(box);
    }

    /// <summary>
    /// The first key prefab that is neither in the bag, nor lying on the map, nor inside a box, or null.
    /// </summary>
    public KeyBehaviour GetNextKey()
    {
        return KeysPrefabs.FirstOrDefault(k => !Singleton<InventoryItemsController>.Instance.CheckKey(k)
                                               && !keys.Any(w => w != null && w.ItemGUIDString == k.ItemGUIDString)
                                               && !boxes.Any(b => b != null && b.keyInside == k.ItemGUIDString));
    }

    public void Remove(KeyBehaviour key)
    {
        keys.Remove(key);
    }

    public void DeleteKeyByGuid(string guid)
    {
        KeyBehaviour key = keys.FirstOrDefault(k => k != null && k.ItemGUIDString == guid);
        if (key == null)
        {
            return;
        }

        keys.Remove(key);
        Singleton<DBController>.Instance.AddToDeletableList(key.data);
        Destroy(key.gameObject);
    }
}
