/*
 * Each instance registers itself in a static lookup keyed by its type on Awake and removes that
 * entry when destroyed, so any code can find the instance for a given type.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Object = UnityEngine.Object;

public class TutorialArrowMagnet : MonoBehaviour
{
    
    public static Dictionary<TutorialArrowMagnetTypes, TutorialArrowMagnet> dict = new Dictionary<TutorialArrowMagnetTypes, TutorialArrowMagnet>();
    public TutorialArrowMagnetTypes type;
    public float offsetX = 0.0f;
    
    
    private void Awake()
    {
        // Add throws if a second instance with the same type wakes while the first is still
        // registered.
        TutorialArrowMagnet.dict.Add(this.type, this);
    }
    
    
    private void OnDestroy()
    {
        // Removes by key, whichever instance currently holds it.
        TutorialArrowMagnet.dict.Remove(this.type);
    }
}
