/*
 * Portal of the current location. Its parts are the location's partsPrefabs, known by their item
 * GUIDs. A part dug up and picked goes to the bag (the sticker shows it is carried); at the portal
 * the world button sets the carried parts into it, and once every part is set the portal is full
 * and the same button leads to the next location. State is kept per location in PORTAL_DATA as a
 * DBDataPortal object: set parts, carried parts, and parts spawned free by CreateNextPart.
 */
using System.Collections.Generic;
using System.Linq;
using ExEvent;
using factoryFramework.database;
using UnityEngine;

public class PortalController : Singleton<PortalController>
{
    public GameObject sticker;
    /// <summary>
    /// Comics shown when the last part is set (its prefab enables the portal effect); -1 for none.
    /// </summary>
    public int fullPortalComicsIndex = -1;

    private readonly List<string> collectedParts = new List<string>();
    private readonly List<string> partsInBag = new List<string>();
    private readonly List<string> createdParts = new List<string>();

    private DBParametrData data;
    private bool needSave;

    public PortalController()
    {
        Singleton<PortalController>.Instance = this;
    }

    private List<ItemBehaviour> Parts
    {
        get
        {
            if (LevelController.currentLevelData == null || LevelController.currentLevelData.partsPrefabs == null)
                return new List<ItemBehaviour>();
            return LevelController.currentLevelData.partsPrefabs.Where(p => p != null).ToList();
        }
    }

    [ExEventHandler(typeof(ApplicationEvents.OnLoad))]
    public void OnLoad(ApplicationEvents.OnLoad e)
    {
        collectedParts.Clear();
        partsInBag.Clear();
        createdParts.Clear();
        needSave = false;

        data = Singleton<DBController>.Instance.GetParamData(SaveController.PORTAL_DATA, LevelController.currentLevel);
        var saved = data != null ? data.ObjectValue as DBDataPortal : null;
        if (saved != null)
        {
            if (saved.COLLECTED_PARTS_PARAM_ID != null)
                collectedParts.AddRange(saved.COLLECTED_PARTS_PARAM_ID);
            if (saved.PARTS_IN_BAG_PARAM_ID != null)
                partsInBag.AddRange(saved.PARTS_IN_BAG_PARAM_ID);
            if (saved.CREATED_PARTS_PARAM_ID != null)
                createdParts.AddRange(saved.CREATED_PARTS_PARAM_ID);
        }
    }

    [ExEventHandler(typeof(ApplicationEvents.InitByLocation))]
    public void InitByLocation(ApplicationEvents.InitByLocation e)
    {
        SetParts();
        if (sticker != null)
            sticker.SetActive(partsInBag.Count > 0);
    }

    public bool PartWasDigged()
    {
        return collectedParts.Count > 0 || partsInBag.Count > 0;
    }

    public bool AllPartsCollected()
    {
        var parts = Parts;
        return parts.Count > 0 && parts.All(p => collectedParts.Contains(p.ItemGUIDString));
    }

    public void EnableSticker()
    {
        if (sticker != null)
            sticker.SetActive(true);
    }

    /// <summary>
    /// A part reached the sticker: it is carried from now on and its world record is dropped.
    /// </summary>
    public void CollectPart(ItemBehaviour item)
    {
        string guid = item.ItemGUIDString;
        createdParts.Remove(guid);
        if (!partsInBag.Contains(guid) && !collectedParts.Contains(guid))
            partsInBag.Add(guid);
        Singleton<DBController>.Instance.AddToDeletableList(item.DbData);
        EnableSticker();
        needSave = true;
    }

    /// <summary>
    /// Spawns, free at the position, the first part that is neither set, carried nor already
    /// spawned; null when there is none.
    /// </summary>
    public ItemBehaviour CreateNextPart(Vector3 position)
    {
        var prefab = Parts.FirstOrDefault(p => !collectedParts.Contains(p.ItemGUIDString)
            && !partsInBag.Contains(p.ItemGUIDString) && !createdParts.Contains(p.ItemGUIDString));
        if (prefab == null)
            return null;
        var part = Singleton<ItemsController>.Instance.SpawnFreeItem(prefab.gameObject, position, 1);
        if (part != null)
        {
            createdParts.Add(prefab.ItemGUIDString);
            needSave = true;
        }
        return part;
    }

    /// <summary>
    /// World button at the portal: opens the full portal, else sets the carried parts into it.
    /// </summary>
    public void OnTrigger()
    {
        if (AllPartsCollected())
        {
            if (LevelController.currentLevelData != null && LevelController.currentLevelData.nextLocation != null)
                LevelController.Instance.GoToLocation(LevelController.currentLevelData.nextLocation);
            return;
        }

        if (partsInBag.Count == 0)
            return;

        SetPartsForce();
        if (AllPartsCollected())
        {
            if (fullPortalComicsIndex >= 0 && ComicsController.instance != null)
                ComicsController.instance.ShowComics(fullPortalComicsIndex);
            else
                EnablePortalEffect();
        }
    }

    /// <summary>
    /// Sets every carried part into the portal and redraws it.
    /// </summary>
    public void SetPartsForce()
    {
        foreach (var guid in partsInBag)
        {
            if (!collectedParts.Contains(guid))
                collectedParts.Add(guid);
        }
        if (partsInBag.Count > 0)
            needSave = true;
        partsInBag.Clear();
        if (sticker != null)
            sticker.SetActive(false);
        SetParts();
        foreach (var cloud in FindObjectsOfType<PortalCloudBehaviour>())
            cloud.OnSetParts();
    }

    /// <summary>
    /// Debug: every part of the location is set into the portal.
    /// </summary>
    public void GetFullPortal()
    {
        foreach (var part in Parts)
        {
            createdParts.Remove(part.ItemGUIDString);
            if (!partsInBag.Contains(part.ItemGUIDString))
                partsInBag.Add(part.ItemGUIDString);
        }
        SetPartsForce();
        EnablePortalEffect();
    }

    public void EnablePortalEffect()
    {
        var portal = Singleton<LevelPortalBehaviour>.Instance;
        if (portal == null)
            return;
        if (portal.fullPortalEffects != null)
        {
            foreach (var effect in portal.fullPortalEffects)
            {
                if (effect != null)
                    effect.SetActive(true);
            }
        }
        if (portal.fullPortalSprite != null)
            portal.fullPortalSprite.SetActive(true);
        if (portal.notFullPortalPlace != null)
            portal.notFullPortalPlace.SetActive(false);
    }

    /// <summary>
    /// Shows one ground part per set part; a full portal gets its full look.
    /// </summary>
    private void SetParts()
    {
        var portal = Singleton<LevelPortalBehaviour>.Instance;
        if (portal != null)
        {
            int count = collectedParts.Count;
            if (portal.PartsOnGround != null)
            {
                for (int i = 0; i < portal.PartsOnGround.Length; i++)
                {
                    if (portal.PartsOnGround[i] != null)
                        portal.PartsOnGround[i].SetActive(i < count);
                }
            }
            if (AllPartsCollected())
            {
                EnablePortalEffect();
            }
            else
            {
                if (portal.notFullPortalPlace != null)
                    portal.notFullPortalPlace.SetActive(true);
                if (portal.fullPortalSprite != null)
                    portal.fullPortalSprite.SetActive(false);
                if (portal.fullPortalEffects != null)
                {
                    foreach (var effect in portal.fullPortalEffects)
                    {
                        if (effect != null)
                            effect.SetActive(false);
                    }
                }
            }
        }
    }

    public void Save()
    {
        if (!needSave)
            return;
        if (data == null)
            data = new DBParametrData(SaveController.PORTAL_DATA, LevelController.currentLevel);
        var portal = new DBDataPortal();
        portal.COLLECTED_PARTS_PARAM_ID = collectedParts.ToArray();
        portal.PARTS_IN_BAG_PARAM_ID = partsInBag.ToArray();
        portal.CREATED_PARTS_PARAM_ID = createdParts.ToArray();
        data.SetObjectContinedObject(portal, typeof(DBDataPortal).ToString());
        Singleton<DBController>.Instance.AddObject<DBParametrData>(data);
        needSave = false;
    }
}
