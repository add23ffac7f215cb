using System.Collections.Generic;
using ExEvent;
using UnityEngine;

/// <summary>
/// Decorates the surface: on each location load it asks every decoration spot to register, and
/// puts a copy of a background object of the spot's type there (one per spot).
/// </summary>
public class BackgroundController : Singleton<BackgroundController>
{
    public List<BgObjectEntry> objects = new List<BgObjectEntry>();

    private readonly List<BgObjectSettedEntry> setted = new List<BgObjectSettedEntry>();

    public BackgroundController()
    {
        Singleton<BackgroundController>.Instance = this;
    }

    [ExEventHandler(typeof(ApplicationEvents.InitByLocation))]
    public void InitByLocation(ApplicationEvents.InitByLocation e)
    {
        foreach (BgObjectSettedEntry s in setted)
        {
            if (s.go != null)
                Destroy(s.go);
        }
        setted.Clear();
        if (Singleton<TopObjectRegistrator>.Instance != null)
            Singleton<TopObjectRegistrator>.Instance.RegisterAll();
    }

    public void SpawnTopObject(TopObjectPlace place)
    {
        if (setted.Exists(s => s.place == place))
            return;
        List<BgObjectEntry> free = objects.FindAll(o => o.go != null && o.type.Equals(place.type));
        if (free.Count == 0)
            return;
        BgObjectEntry entry = free[Random.Range(0, free.Count)];
        GameObject go = Instantiate(entry.go, place.transform.position, place.transform.rotation);
        go.transform.SetParent(transform);
        go.SetActive(true);
        setted.Add(new BgObjectSettedEntry(go, place));
    }
}
