using System.Collections;
using NorbeLor.EnemyObject.Thicket;
using UnityEngine;

/// <summary>
/// Dynamite from the inventory: used from the item panel it is placed in the dog's cell and goes
/// off after its fuse, or at once when an enemy touches it. The blast clears the cells around it,
/// breaks thickets and stones there and hurts the dog and the enemies in range.
/// </summary>
public class TNTBehaviour : AbstractItem, IBuyAble
{
    public Sprite UIIcon;
    public int explodeRadius = 1;
    public float fuseTime = 3f;
    public float damage = 30f;
    public float enemyDamage = 100f;
    public GameObject explosionPrefab;

    bool exploded;

    public override Sprite GetIcon()
    {
        return UIIcon;
    }

    public override bool ClickFromPanel()
    {
        GameObject o = Instantiate(gameObject, Singleton<PlayerController>.Instance.GetPosOfCell(), Quaternion.identity);
        o.transform.SetParent(Map.Instance.transform);
        o.SetActive(true);
        var tnt = o.GetComponent<TNTBehaviour>();
        tnt.StartCoroutine(tnt.Fuse());

        Singleton<InventoryItemsController>.Instance.itemPanelController.Close(true);
        if (IngameTutorial.instance != null)
            IngameTutorial.instance.OnTntUse(tnt);
        return true;
    }

    /// <summary>Bought in the shop, it goes to the inventory; with no free slot it drops by the dog.</summary>
    public void OnBuy(bool b)
    {
        try
        {
            Singleton<InventoryItemsController>.Instance.SetItemToSlot(this, b, -1);
        }
        catch (NotEnoughEmptySlotsException)
        {
            Vector3 v = DogBehaviour.instance.rigidbody2D.position;
            Singleton<ItemsController>.Instance.SpawnFreeUseableItems(ItemGUID.ToString(), v.x, v.y);
        }
    }

    IEnumerator Fuse()
    {
        yield return new WaitForSeconds(fuseTime);
        Explode();
    }

    public void Explode()
    {
        if (exploded)
            return;
        exploded = true;
        StopAllCoroutines();

        Vector2 pos = transform.position;
        Vector2 cell = new Vector2(Mathf.RoundToInt(pos.x), Mathf.RoundToInt(pos.y));

        Singleton<MapController>.Instance.ExplodeZone(explodeRadius, cell);
        for (int x = -explodeRadius; x <= explodeRadius; x++)
        {
            for (int y = -explodeRadius; y <= explodeRadius; y++)
            {
                var c = cell + new Vector2(x, y);
                ThicketBehaviour.TNTDestroy(c);
                Singleton<StonesController>.Instance.TNTDestroy(c);
            }
        }

        float range = explodeRadius + 0.5f;
        var player = Singleton<PlayerController>.Instance;
        if (player != null && Vector2.Distance(player.transform.position, pos) <= range && Singleton<BuffController>.Instance.CanDamageByStoneAndTnt())
            Singleton<HealthController>.Instance.AddHealth(-damage);

        foreach (var enemy in FindObjectsOfType<AbstractEnemyBehaviour>())
        {
            if (enemy.gameObject.activeInHierarchy && Vector2.Distance(enemy.transform.position, pos) <= range)
                enemy.AddHealth(-enemyDamage);
        }

        if (explosionPrefab != null)
            Instantiate(explosionPrefab, transform.position, Quaternion.identity);

        if (IngameTutorial.instance != null)
            IngameTutorial.instance.OnTntExplode(this);

        Destroy(gameObject);
    }
}
