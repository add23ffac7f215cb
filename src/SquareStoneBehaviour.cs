/*
 * A square stone that records its sprite, position and admin flags into its DBDataStone on Save.
 * On Break it queues that record for deletion and destroys itself; OnDestroy removes it from
 * StonesController.
 */
using UnityEngine;

public class SquareStoneBehaviour : BreakableMonoBehaviour
{

    public bool isAdmin;
    public SpriteRenderer Sprite;
    [HideInInspector]
    public DBDataStone _data;
    public bool IsFullUndigableAdmin;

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

    void OnDestroy()
    {
        Singleton<StonesController>.Instance.RemoveSquareStone(this);
    }

    //SetName SetPosition must call before.
    public void Save()
    {
        this.data.Sprite = this.Sprite.sprite.name;
        this.data.Circle = false;
        this.data.PositionX = this.transform.position.x;
        // Y is always stored negated here, and Circle = false marks the record as a square stone.
        this.data.PositionY = -this.transform.position.y;
        this.data.IsAdmin = this.isAdmin;
        this.data.IsFullUndigableAdmin = this.IsFullUndigableAdmin;
        DBController.Instance.AddObject(this.data, false);
    }


    public override void Break()
    {
        DBController.Instance.AddToDeletableList(this.data);
        Destroy(this.gameObject);
    }
}
