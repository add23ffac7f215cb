/*
 * Holds the list of decoration spots and registers each one in list order when RegisterAll is
 * called. Each spot applies its own skip rules.
 */
using UnityEngine;
using System.Collections.Generic;

public class TopObjectRegistrator : Singleton<TopObjectRegistrator>
{
    public List<TopObjectPlace> places = new List<TopObjectPlace>();

    public TopObjectRegistrator()
    {
        Instance = this;
    }

    public void RegisterAll()
    {
        foreach (TopObjectPlace p in places)
        {
            p.Register();
        }
    }
}
