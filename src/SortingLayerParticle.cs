/*
 * Moves particle rendering into a named sorting layer. The legacy ParticleRenderer gets the layer
 * field and order 100, while the ParticleSystem path always uses "ParticleUI".
 */
using UnityEngine;

public class SortingLayerParticle : MonoBehaviour {

    public bool emmiter;

    public string layer = "ParticleUI";

    // Use this for initialization
    void Start () {
        if (emmiter)
        {
            GetComponent<ParticleRenderer>().sortingLayerName = layer;
            GetComponent<ParticleRenderer>().sortingOrder = 100;
        }
        else
        {
            GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "ParticleUI";
        }
            
    }

}
