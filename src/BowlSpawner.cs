using UnityEngine;

/// <summary>
/// Leaves the bowl and the soup behind where the dog ate (AutoEatController.CreateMisk): copies of
/// the prefabs at the given places, mirrored when the dog faced left, removed after lifeTime
/// seconds (kept when lifeTime is 0).
/// </summary>
public class BowlSpawner : MonoBehaviour
{
    public static BowlSpawner instance;

    public GameObject bowlPrefab;
    public GameObject soupPrefab;
    public float lifeTime = 5f;

    public BowlSpawner()
    {
        instance = this;
    }

    public void SpawnBowl(Vector3 miskPos, Vector3 soupPos, bool flipped, Quaternion miskRot, Quaternion soupRot)
    {
        Spawn(bowlPrefab, miskPos, miskRot, flipped);
        Spawn(soupPrefab, soupPos, soupRot, flipped);
    }

    private void Spawn(GameObject prefab, Vector3 position, Quaternion rotation, bool flipped)
    {
        if (prefab == null)
            return;
        var go = Instantiate(prefab, position, rotation);
        if (flipped)
        {
            var scale = go.transform.localScale;
            scale.x = -scale.x;
            go.transform.localScale = scale;
        }
        if (lifeTime > 0)
            Destroy(go, lifeTime);
    }
}
