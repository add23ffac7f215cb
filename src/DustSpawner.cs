/*
 * The constructor registers the component as the shared instance. SpawnDust copies the prefab at
 * the point with the prefab's rotation and destroys the copy after lifeTime seconds.
 */
using UnityEngine;

/// <summary>
/// Puffs of dust where something hits the ground.
/// </summary>
public class DustSpawner : Singleton<DustSpawner>
{
    public GameObject dustPrefab;
    public float lifeTime = 1f;

    public DustSpawner()
    {
        Singleton<DustSpawner>.Instance = this;
    }

    public void SpawnDust(Vector2 point)
    {
        if (dustPrefab == null)
            return;
        GameObject dust = Instantiate(dustPrefab, point, dustPrefab.transform.rotation) as GameObject;
        dust.SetActive(true);
        Destroy(dust, lifeTime);
    }
}
