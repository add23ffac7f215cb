/*
 * Singleton holding the level portal's partial-state and full-state objects; its constructor
 * registers it as Instance.
 */
using UnityEngine;

public class LevelPortalBehaviour : Singleton<LevelPortalBehaviour>
{
    public GameObject notFullPortalPlace;
    public GameObject[] PartsOnGround;
    public GameObject[] fullPortalEffects;
    public GameObject fullPortalSprite;

    public LevelPortalBehaviour()
    {
        Instance = this;
    }
}
