using System.Linq;
using factoryFramework.database;
using UnityEngine;

/// <summary>
/// An openable chest on the map (BoxBehaviour is the buried box). Opening shows the open sprite,
/// drops its contents and the key generated inside it. A player holding a master key opens a
/// closed chest by walking into its trigger; the key is used up.
/// </summary>
public class ChestBehaviour : MonoBehaviour
{
    public DBDataBox data;

    public bool closed = true;

    public string keyInside;

    public SpriteRenderer Renderer;

    public ReferedTrigger Trigger;

    public Sprite closedSprite;
    public Sprite openedSprite;

    public Animator CloudAnimation { get; set; }

    public bool Closed
    {
        get { return closed; }
    }

    protected virtual void Start()
    {
        if (Trigger != null)
        {
            Trigger.OnTriggerEnter2DEvent += Trigger_OnTriggerEnter2DEvent;
        }
    }

    protected virtual void OnDestroy()
    {
        if (Trigger != null)
        {
            Trigger.OnTriggerEnter2DEvent -= Trigger_OnTriggerEnter2DEvent;
        }
    }

    protected virtual void Trigger_OnTriggerEnter2DEvent(object sender, ReferedTrigger.ReferedTriggerArgs e)
    {
        if (CheckPlayer(e.other))
        {
            Singleton<InventoryItemsController>.Instance.DeleteMasterKey();
            StartOpen();
        }
    }

    public bool CheckOnlyPlayer(Collider2D other)
    {
        return other != null && other.GetComponent<PlayerController>() != null;
    }

    /// <summary>
    /// True when the player is here, the chest is closed and the player holds a master key.
    /// </summary>
    public bool CheckPlayer(Collider2D other)
    {
        return CheckOnlyPlayer(other) && closed && Singleton<InventoryItemsController>.Instance.IsHaveMasterKey();
    }

    public bool IsClose()
    {
        return closed;
    }

    public virtual void StartOpen()
    {
        if (!closed)
        {
            return;
        }

        closed = false;
        UpdateSprite();
        SpawnObjects();
        SpawnKey();
    }

    private void SpawnKey()
    {
        if (string.IsNullOrEmpty(keyInside))
        {
            return;
        }

        KeyBehaviour key = Singleton<ChestController>.Instance.KeysPrefabs.FirstOrDefault(k => k.ItemGUIDString == keyInside);
        if (key != null)
        {
            Vector2 pos = transform.position;
            pos.y += 0.1f;
            Singleton<ChestController>.Instance.SpawnKey(key, pos, new DBDataKey());
        }

        keyInside = null;
    }

    protected virtual void SpawnObjects()
    {
        if (data == null || data.Items == null)
        {
            return;
        }

        Vector2 pos = transform.position;
        pos.y += 0.1f;
        foreach (string guid in data.Items)
        {
            Singleton<ItemsController>.Instance.SpawnFreeUseableItems(guid, pos.x, pos.y);
        }
    }

    protected virtual void UpdateSprite()
    {
        Renderer.sprite = closed ? closedSprite : openedSprite;
    }

    public virtual void Save()
    {
        if (data == null)
        {
            data = new DBDataBox();
        }

        data.PositionX = transform.position.x;
        data.PositionY = transform.position.y;
        data.IsClosed = closed;
        data.Guid = keyInside;
        Singleton<DBController>.Instance.AddObject<DBDataBox>(data, false);
    }

    public virtual void Load(DBDataBox data)
    {
        this.data = data;
        transform.position = new Vector2(data.PositionX, data.PositionY);
        closed = data.IsClosed;
        keyInside = data.Guid;
        UpdateSprite();
    }
}
