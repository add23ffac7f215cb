/*
 * A round stone sits inside the map, frozen with zero gravity, until ShakeAndDrop is called. A
 * coroutine then shakes its sprite for three seconds, or six when the drop comes from generation.
 * After that, Drop digs out the filled block under the stone and switches it into a falling
 * physics body. Any collision damages a player or enemy below it and, unless IsUnDestroy is set,
 * breaks the stone. Trigger callbacks against other round stones cancel gravity while they
 * overlap, so stones can rest on each other. Save writes the sprite, position and flags into the
 * DBDataStone record, storing Y negated for undropped stones.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DropStoneBehaviour : BreakableMonoBehaviour
{
    public GameObject DropDustAnimation;

    public SpriteRenderer RendererGameObject;

    public DBDataStone _data;

    public AudioDistanceSource audioSource;

    /// <summary>
    /// Shared one-slot result buffer for OverlapCircleNonAlloc in OnTriggerExit2D; only the
    /// returned hit count is read, so one slot is enough.
    /// </summary>
    private static Collider2D[] overlapCollider = new Collider2D[1]; //Для проверки левитации

    [HideInInspector]
    public bool isDroppped;

    Collider2D _collider2D;
    Rigidbody2D _rigidbody2D;
    
    /// <summary>
    /// Looks up the component on first access and reuses the cached reference afterwards;
    /// collider2D below works the same way.
    /// </summary>
    Rigidbody2D rigidbody2D
    {
        get
        {
            return _rigidbody2D ?? (_rigidbody2D = GetComponent<Rigidbody2D>());
        }
    }
    Collider2D collider2D
    {
        get
        {
            return _collider2D ?? (_collider2D = GetComponent<Collider2D>());
        }
    }
    /// <summary>
    /// When true, collisions never call Break, and Save persists the flag into the record.
    /// </summary>
    public bool IsUnDestroy = false; // DON`T TOUCH!!!!


    /// <summary>
    /// Set by ShakeAndDrop; it lengthens the shake, suppresses the achievement progress and is
    /// passed on to DigBlock.
    /// </summary>
    bool sourceIsGeneration = false;
    /// <summary>
    /// Together with disablecontactWithPlayer this forms a two-step latch: OnCollisionStay2D sets
    /// contact and clears disable each physics step, FixedUpdate sets disable while contact holds,
    /// so contact turns false one fixed step after the player stops touching.
    /// </summary>
    bool contactWithPlayer = false;
    bool disablecontactWithPlayer = false;

    /// <summary>
    /// Missing inspector references throw at spawn rather than failing later in Drop or Save; the
    /// body is put to sleep so the stone stays put until it is dropped.
    /// </summary>
    void Awake()
    {
        if (DropDustAnimation == null)
        {
            throw new System.NullReferenceException("DropDustAnimation");
        }

        if (RendererGameObject == null)
        {
            throw new System.NullReferenceException("RendererGameObject");
        }

        // Overwrites any inspector-assigned audio source with the component on this object.
        this.audioSource = this.GetComponent<AudioDistanceSource>();

        rigidbody2D.Sleep();
    }

    /// <summary>
    /// SetName SetPosition must call before.
    /// </summary>
    public void Save(bool full)
    {
        // A partial save (full == false) only records stones that have already fallen.
        if (full == false && this.isDroppped == false)
        {
            return;
        }

        this.data.Sprite = this.RendererGameObject.sprite.name;
        this.data.Circle = true;
        this.data.PositionX = this.transform.position.x;
        this.data.IsUnDestroy = IsUnDestroy;
        // Example: a fallen stone at y = -12.5 is stored as -12.5, while an embedded one at the
        // same height is stored as 12.5.
        if (this.isDroppped == true)
        {
            this.data.PositionY = this.transform.position.y;
        }
        else
        {
            this.data.PositionY = -this.transform.position.y;
        }

        DBController.Instance.AddObject(this.data, false);
    }

    /// <summary>
    /// Runs on every destruction, including the Destroy in Break, so StonesController never keeps a
    /// destroyed stone registered.
    /// </summary>
    public void OnDestroy()
    {
        Singleton<StonesController>.Instance.RemoveRoundStone(this);
    }

    /// <summary>
    /// Inert state for a stone still inside the map: no collider, no gravity, drawn on the Items
    /// layer.
    /// </summary>
    public void SetToUndropState()
    {
        isDroppped = false;
        this.collider2D.enabled = false;
        rigidbody2D.Sleep();
        rigidbody2D.gravityScale = 0;
        this.RendererGameObject.sortingLayerName = "Items";
        this.RendererGameObject.sortingOrder = 0;
    }

    /// <summary>
    /// Reverse of SetToUndropState: collider on, normal gravity and drawn on the Map layer above
    /// blocks, so physics takes over the stone.
    /// </summary>
    public void SetToDropState()
    {
        isDroppped = true;
        this.collider2D.enabled = true;
        rigidbody2D.WakeUp();
        rigidbody2D.gravityScale = 1;
        this.RendererGameObject.sortingLayerName = "Map";
        this.RendererGameObject.sortingOrder = 2;
    }

    public DBDataStone data
    {
        get
        {
            return _data;
        }
        set
        {
            _data = value;
        }
    }

    /// <summary>
    /// Only the renderer child moves while shaking; the body keeps its position until Drop switches
    /// it to the falling state.
    /// </summary>
    private IEnumerator ShakeCoroutine()
    {
        audioSource.StartPlay(SoundsController.instance.GetSoundClip(AudioTypes.ROCK_START_FAll));
        System.DateTime startTime = UnbiasedTime.UtcNow();
        if (sourceIsGeneration == true)
        {
            startTime = startTime.AddSeconds(3.0); //Если это генерация, то не кидаем стоун сразу
        }
        // UnbiasedTime is used instead of frame time. Example: for a generation drop, start = now
        // + 3 s, so elapsed stays below 3 until 6 s after the call; otherwise the loop ends after
        // 3 s.
        while ((UnbiasedTime.UtcNow() - startTime).TotalSeconds < 3f)
        {

            Vector2 pos = Vector2.zero;
            // Traces a circle of radius 0.05 units, one turn every 2π/25 ≈ 0.25 s.
            pos.x = Mathf.Sin(Time.time * 25f) * 0.05f;
            pos.y = Mathf.Cos(Time.time * 25f) * 0.05f;

            this.RendererGameObject.transform.localPosition = pos;
            yield return null;
        }

        // The sprite is re-centred before falling so no shake offset stays behind.
        this.RendererGameObject.transform.localPosition = Vector3.zero;
        Drop();
    }

    private void Drop()
    {
        audioSource.StartPlay(SoundsController.instance.GetSoundClip(AudioTypes.ROCK_FALL));
        GameObject dust = Instantiate(DropDustAnimation, transform.position, DropDustAnimation.transform.rotation) as GameObject;
        // Toggling the fresh dust instance off and on again makes Unity re-run its disable and
        // enable callbacks.
        dust.SetActive(false);
        dust.SetActive(true);

        GameObject deletedBlockCloneOp;
        ItemBehaviour itemBehaviour;
        // With no filled block at the stone's position it returns early: the stone stays in the
        // undropped state and never falls.
        FilledBlockController bc = MapController.getBC(transform.position) as FilledBlockController;
        if (bc == null)
        {
            return;
        }
        List<BlockController> blocks;
        List<BlockController> undigabelBlocks;
        // The dug block's outputs are discarded; the block is then hidden and the stone made
        // physical, so it falls into the space that was freed.
        MapController.Instance.DigBlock(ref bc, out itemBehaviour, out deletedBlockCloneOp, out blocks, out undigabelBlocks, Direction.Undefined, true, true, sourceIsGeneration);
        bc.gameObject.SetActive(false);
        SetToDropState();
    }

    /// <summary>
    /// Achievement progress counts only drops that do not come from generation.
    /// </summary>
    public void ShakeAndDrop(bool sourceIsGeneration)
    {
        rigidbody2D.WakeUp();
        this.sourceIsGeneration = sourceIsGeneration;
        if (sourceIsGeneration == false)
        {
            AchievementEvents.OnProgressAdd.Call(AchievementConditionTypes.DROP_STONE, 1);
        }
        StartCoroutine(ShakeCoroutine());
    }

    void OnCollisionEnter2D(Collision2D coll)
    {
        Debug.Log("Stone coll detected " + coll.gameObject.name);
        // Hits only count when the stone's centre is more than 0.4 units above the other object's
        // centre, i.e. it lands on top.
        if (transform.position.y  > coll.gameObject.transform.position.y + 0.4f)
        {
            var playerController = coll.gameObject.GetComponent<PlayerController>();
            if (playerController != null)
            {
                contactWithPlayer = true;
                if (BuffController.instance.CanDamageByStoneAndTnt() == true)
                {
                   // The amount is (|vy² / g| + stone radius + player radius) × StoneHpDegree.
                   // Example: vy = -6, g = -9.81, radii 0.5 and 0.4 gives (3.67 + 0.9) ×
                   // StoneHpDegree ≈ 4.57 × StoneHpDegree, growing with the square of the fall
                   // speed.
                   HealthController.Instance.AddHealth( (Mathf.Abs(rigidbody2D.velocity.y * rigidbody2D.velocity.y / Physics2D.gravity.y) + GetComponent<CircleCollider2D>().radius + playerController.GetComponent<CircleCollider2D>().radius) * PlayerController.Instance.StoneHpDegree);
                }
               
            }
            else
            {
                var abstractEnemy = coll.gameObject.GetComponent<AbstractEnemyBehaviour>();
                if (abstractEnemy != null)
                {
                   // Enemies take a fixed 100 regardless of speed.
                   abstractEnemy.AddHealth(-100);
                }
            }
        }
        // Runs for every collision, from above or not, so any impact destroys a breakable stone.
        if (IsUnDestroy == false)
        {
            Break();
        }
    }

    /// <summary>
    /// Called every physics step while touching; it keeps the contact latch alive (see
    /// contactWithPlayer).
    /// </summary>
    void OnCollisionStay2D(Collision2D coll)
    {
        var playerController = coll.gameObject.GetComponent<PlayerController>();
        if (playerController != null)
        {
            contactWithPlayer = true;
            disablecontactWithPlayer = false;
        }
    }

    void FixedUpdate()
    {
        // A stone with zero gravity, whether embedded or resting on another stone, has any drift
        // cancelled unless the player is currently pushing it.
        if (contactWithPlayer == false && this.rigidbody2D.gravityScale == 0)
        {
            if (this.rigidbody2D.velocity.x != 0 || this.rigidbody2D.velocity.y != 0)
            {
                this.rigidbody2D.velocity = Vector2.zero;
                this.rigidbody2D.angularVelocity = 0;
            }
        }

        if (this.disablecontactWithPlayer == true)
        {
            this.contactWithPlayer = false;
        }

        if (this.contactWithPlayer == true)
        {
            this.disablecontactWithPlayer = true;
        }
    }

    /// <summary>
    /// Entering another round stone's trigger makes this stone rest in place: gravity off and all
    /// motion stopped.
    /// </summary>
    void OnTriggerEnter2D(Collider2D coll)
    {
        Debug.LogError(coll.gameObject.layer);
        if (coll.gameObject.layer == StonesController.circleStoneLayer)
        {
            this.rigidbody2D.gravityScale = 0;
            this.rigidbody2D.velocity = Vector2.zero;
            this.rigidbody2D.angularVelocity = 0;
        }

    }
    void OnTriggerExit2D(Collider2D coll)
    {
        Debug.LogError(coll.gameObject.name);
        if (coll.gameObject.layer == StonesController.circleStoneLayer)
        {
            // Gravity comes back only when no circle-stone collider still overlaps this stone's
            // circle, so leaving one of two supporting stones does not drop it.
            if (Physics2D.OverlapCircleNonAlloc(this.rigidbody2D.worldCenterOfMass, (this.collider2D as CircleCollider2D).radius, overlapCollider, 1 << StonesController.circleStoneLayer) == 0)
            {
                this.rigidbody2D.gravityScale = 1;
            }
        }
    }

    /// <summary>
    /// Queues the record for deletion, spawns dust and fragments, then destroys the object, which
    /// triggers OnDestroy's unregistration.
    /// </summary>
    public override void Break()
    {
        DBController.Instance.AddToDeletableList(this.data);
        MapController.Instance.PlayDustAnim(this.transform.position);
        StonesController.Instance.CreateStoneParts(this.transform.position);
        Destroy(this.gameObject);
    }
}
