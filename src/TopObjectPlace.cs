/*
 * Marks a spot for a top decoration. Register asks the background controller to spawn it, unless
 * the object is inactive or the spot is excluded while the tutorial runs.
 */
using UnityEngine;

public class TopObjectPlace : MonoBehaviour
{
    public TopObjectTypes type;
    public GameObject linkToSomeObject;
    public bool notAvailableInTutorial;

    public void Register()
    {
        if ((notAvailableInTutorial && LevelController.ISTutorialStarted()) || !gameObject.activeSelf) return;  
        BackgroundController.Instance.SpawnTopObject(this );
    }
}
