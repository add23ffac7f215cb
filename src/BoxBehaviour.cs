/*
 * Makes a breakable box that sits in the ground until woken, then falls under physics and opens
 * when it lands hard, touches another box or is hit by a drop stone. Opening runs the base chest
 * open, tells ChestController, hides the trigger, fades the sprite out and queues the saved record
 * for deletion. Save and the two Load overloads keep a DBDataBox in step with position, closed
 * state, key and box type. In-ground boxes sleep on the "Map" layer and are registered with the
 * map block at their cell until WakeUp makes them dynamic.
 */
using System.Collections;
using UnityEngine;
using factoryFramework.database;

public class BoxBehaviour : ChestBehaviour
{
    public AudioSource source;

    public Rigidbody2D rigidbody2D;

    private BoxTypes currentBoxType;

    public BoxTrigger boxtrigger;

    private float _lastSpeed;

    public AbstractItem testItem;

    private bool dirtySave;

    public static Vector2 hintPos = new Vector2(0.1720009f, 0.6830001f);

    /// <summary>
    /// When two boxes touch, a coin flip picks which one opens, because Random.Range(0, 2) on ints
    /// returns 0 or 1; each box gets its own enter event, so either may open.
    /// </summary>
    protected override void Trigger_OnTriggerEnter2DEvent(object sender, ReferedTrigger.ReferedTriggerArgs e)
    {
        Collider2D other = e.other;
        if (!other)
        {
            return;
        }

        BoxBehaviour otherBox = other.transform.parent != null ? other.transform.parent.GetComponent<BoxBehaviour>() : null;
        if (otherBox)
        {
            BoxBehaviour boxBehaviour = Random.Range(0, 2) == 0 ? this : otherBox;
            boxBehaviour.StartOpen();
        }
        else if (other.GetComponent<DropStoneBehaviour>())
        {
            StartOpen();
        }
    }

    public void SpawnCloudAnim()
    {
        if (CloudAnimation == null)
        {
            CloudAnimation = Singleton<ItemsController>.Instance.SpawnBoxHit(hintPos, transform).GetComponent<Animator>();
        }
    }

    /// <summary>
    /// Detects a landing: the vertical speed has just stopped near zero, and the previous frame's
    /// speed is compared to thresholds. For example, -2.5 opens the box and plays the thud, while
    /// -2.0 only plays the sound.
    /// </summary>
    private void Update()
    {
        if (!Closed)
        {
            return;
        }

        if (rigidbody2D.IsSleeping())
        {
            return;
        }

        // The range [0, 0.01) catches the frame the fall ends; a rising box never had a negative
        // last speed large enough to pass.
        if (rigidbody2D.velocity.y < 0.01f && rigidbody2D.velocity.y >= 0f)
        {
            if (_lastSpeed < -2.3)
            {
                StartOpen();
            }

            if (_lastSpeed < -1.5f)
            {
                source.enabled = true;
                source.Play();
            }
        }

        _lastSpeed = rigidbody2D.velocity.y;
    }

    public override void StartOpen()
    {
        // Guards against running the open sequence twice, since landing, collisions and stones can
        // all call this.
        if (!closed)
        {
            return;
        }

        base.StartOpen();
        Singleton<ChestController>.Instance.OnChestOpen();
        Trigger.gameObject.SetActive(false);
        DeleteBox();
    }

    /// <summary>
    /// Drops the box from ChestController's list and starts the fade even for unsaved boxes. Only
    /// records with a non-negative OID are queued for database deletion.
    /// </summary>
    private void DeleteBox()
    {
        Singleton<ChestController>.Instance.DeleteBoxFromList(this);
        StartCoroutine(DestroyCoroutine());
        if (data == null || data.OID < 0)
        {
            return;
        }

        Singleton<DBController>.Instance.AddToDeletableList(data);
        if (CloudAnimation == null)
        {
            return;
        }

        // Skips replaying the reverse cloud while the animator is already transitioning into it.
        if (!CloudAnimation.GetAnimatorTransitionInfo(0).IsName("CloudAnimReverse"))
        {
            if (CloudAnimation.gameObject.activeInHierarchy)
            {
                CloudAnimation.Play("CloudAnimReverse");
            }
        }
    }

    /// <summary>
    /// Waits one second, then fades the sprite. Mathf.Lerp clamps t to 0..1, so alpha reaches zero
    /// after about one second of the loop, and the object stays invisible until t passes 3 and it
    /// is destroyed.
    /// </summary>
    private IEnumerator DestroyCoroutine()
    {
        yield return new WaitForSeconds(1f);
        float time = 3f;
        float t = 0f;
        Color srColor = Renderer.color;
        while (t <= time)
        {
            srColor.a = Mathf.Lerp(1f, 0f, t);
            Renderer.color = srColor;
            t += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        Object.Destroy(gameObject);
    }

    protected override void SpawnObjects()
    {
        Vector2 spawnPos = transform.position;
        spawnPos.y += 0.1f;
        string[] itemsForBoxSpawn = Singleton<UseableItemController>.Instance.GetItemsForBoxSpawn(currentBoxType);
        for (int i = 0; i < itemsForBoxSpawn.Length; i++)
        {
            // Each spawned item gets a random push, x in [-35, 30) and y in [20, 35], so drops
            // scatter upward out of the box.
            Singleton<ItemsController>.Instance
                .SpawnFreeUseableItems(itemsForBoxSpawn[i], spawnPos.x, spawnPos.y)
                .GetComponent<Rigidbody2D>()
                .AddForce(new Vector2(Random.Range(-35f, 30f), Random.Range(20f, 35f)));
        }
    }

    public override void Save()
    {
        if (data == null)
        {
            data = new DBDataBox();
        }

        // If the stored state already matches (not a chest, same closed flag and key), only a
        // position change is written. dirtySave forces the write after WakeUp.
        if ((!data.IsChest && data.IsClosed == closed && data.Guid == keyInside) || dirtySave)
        {
            if (!Mathf.Approximately(data.PositionX, transform.position.x)
                || !Mathf.Approximately(data.PositionY, transform.position.y) || dirtySave)
            {
                data.PositionX = transform.position.x;
                data.PositionY = transform.position.y;
                Singleton<DBController>.Instance.AddObject(data, false);
            }
        }
        else
        {
            // Any state mismatch rewrites every field.
            data.PositionX = transform.position.x;
            data.PositionY = transform.position.y;
            data.IsClosed = closed;
            data.Guid = keyInside;
            data.type = currentBoxType;
            Singleton<DBController>.Instance.AddObject(data, false);
        }
    }

    public override void Load(DBDataBox data)
    {
        this.data = data;
        transform.position = new Vector2(data.PositionX, data.PositionY);
        closed = data.IsClosed;
        currentBoxType = data.type;
        keyInside = data.Guid;
        UpdateSprite();
        // Map rows grow downward while world y is negative, so the block lookup negates y; a y of
        // -5.7 truncates to -5 and maps to row 5.
        if (data.inGround)
        {
            rigidbody2D.Sleep();
            Renderer.sortingLayerName = "Map";
            BlockController blockController = Singleton<Map>.Instance.GetBlockController((int)data.PositionX,
                -(int)data.PositionY);
            blockController.ContainType = ContainObjectType.Item;
            blockController.ContainObject = gameObject;
        }
        else
        {
            rigidbody2D.bodyType = RigidbodyType2D.Dynamic;
        }
    }

    /// <summary>
    /// Switches an in-ground box to a falling one. If the player is already inside the trigger, the
    /// hint is re-checked after 0.5 s, and the inGround change is forced into the next Save.
    /// </summary>
    public void WakeUp()
    {
        if (data.inGround)
        {
            rigidbody2D.WakeUp();
            Renderer.sortingLayerName = "Chest";
            if (boxtrigger.triggered)
            {
                boxtrigger.Invoke("Trigger", 0.5f);
            }

            data.inGround = false;
            dirtySave = true;
            rigidbody2D.bodyType = RigidbodyType2D.Dynamic;
        }
    }

    /// <summary>
    /// Creates a fresh in-ground box from spawn data; an empty key is stored as null.
    /// </summary>
    public void Load(float x, float y, string keyInside, DBDataBox data)
    {
        this.data = data;
        transform.position = new Vector2(x, y);
        currentBoxType = data.type;
        closed = true;
        if (string.IsNullOrEmpty(keyInside))
        {
            this.keyInside = null;
        }
        else
        {
            this.keyInside = keyInside;
        }

        data.inGround = true;
        if (data.inGround)
        {
            rigidbody2D.Sleep();
            Renderer.sortingLayerName = "Map";
            BlockController blockController = Singleton<Map>.Instance.GetBlockController((int)x, -(int)y);
            blockController.ContainType = ContainObjectType.Item;
            blockController.ContainObject = gameObject;
        }
        else
        {
            rigidbody2D.bodyType = RigidbodyType2D.Dynamic;
        }

        UpdateSprite();
    }

    protected override void UpdateSprite()
    {
        // The sprite is chosen by box type and the open flag, so call this after changing either.
        Renderer.sprite = Singleton<ChestController>.Instance.GetSpriteForBox(currentBoxType, !closed);
    }
}
