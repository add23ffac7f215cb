/*
 * Key item that keeps its position and GUID in its own DBDataKey record instead of the base item
 * data. Save writes only when the position or GUID changed, and Load only places the key.
 */
using System;
using UnityEngine;
using factoryFramework.database;

public class KeyBehaviour : ItemBehaviour
{
    #region VAR

    private DBDataKey _data;
    public DBDataKey data {
        get { return _data; }
        set { _data = value; }
    }

    public override bool IsKey
    {
        get { return true; }
    }

    private Animator animator;

    public Sprite stickerSprite;

    #endregion

    #region MONO

    #region PRIVATE

    private bool CheckPlayer(Collider2D other)
    {
        // Unity objects convert to bool, so a missing or destroyed collider, or one without a
        // PlayerController, yields false.
        if (!other)
            return false;

        PlayerController playerController = other.GetComponent<PlayerController>();

        if (!playerController)
            return false;

        return true;
    }

    #endregion

    #region PUBLIC
    
    public virtual void Save()
    {
        // All three values must match exactly to skip the write; any difference updates the record
        // and saves it.
        if ((data.PositionX == transform.position.x) &&
             (data.PositionY == transform.position.y) &&
             (data.Guid == ItemGUIDString))
        {
            return;
        }
        data.PositionX = transform.position.x;
        data.PositionY = transform.position.y;
        data.Guid = ItemGUIDString;
        
        Singleton<DBController>.Instance.AddObject<DBDataKey>(data, false);
    }

    public void Load(Vector2 pos)
    {
        transform.position = pos;
    }


    #endregion

    #endregion
}
