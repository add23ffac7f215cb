using UnityEngine;

/// <summary>
/// A rocket from the inventory: used from the item panel it starts from the dog's cell and flies
/// the way the dog faces (its panel icon is flipped to match, see InventoryElement.CheckSide). It
/// blows up the blocks around the first filled block it meets, or at the end of its range.
/// </summary>
public class RocketBehaviour : AbstractItem
{
    public Sprite UIIcon;
    public float speed = 6f;
    public float range = 10f;
    public int explodeRadius = 1;

    private bool flying;
    private float direction;
    private float travelled;

    public override Sprite GetIcon()
    {
        return UIIcon;
    }

    public override bool ClickFromPanel()
    {
        bool right = DogBehaviour.instance.IsFacingRight();
        GameObject o = Instantiate(gameObject, Singleton<PlayerController>.Instance.GetPosOfCell(), Quaternion.identity);
        o.transform.localScale = new Vector3(right ? 1f : -1f, 1f, 1f);
        o.SetActive(true);
        RocketBehaviour rocket = o.GetComponent<RocketBehaviour>();
        rocket.direction = right ? 1f : -1f;
        rocket.flying = true;

        Singleton<InventoryItemsController>.Instance.itemPanelController.Close(true);
        return true;
    }

    private void Update()
    {
        if (!flying)
        {
            return;
        }

        float step = speed * Time.deltaTime;
        transform.position += new Vector3(direction * step, 0f);
        travelled += step;

        Vector2 pos = transform.position;
        BlockController block = MapController.getBC(pos);
        if (travelled >= range || (block != null && !block.IsEmpty))
        {
            Explode(pos);
        }
    }

    private void Explode(Vector2 pos)
    {
        flying = false;
        Singleton<MapController>.Instance.ExplodeZone(explodeRadius, pos, true);
        Destroy(gameObject);
    }
}
