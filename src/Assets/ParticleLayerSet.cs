/*
 * In Awake, sets only the inspector sorting layer name on the particle system's renderer and
 * leaves its sorting order as it is.
 */
using UnityEngine;

public class ParticleLayerSet : MonoBehaviour {

    private ParticleSystem particle;
    public string          sortingLayerName;

    void Awake()
    {
        particle=this.GetComponent<ParticleSystem>();
        particle.GetComponent<Renderer>().sortingLayerName=this.sortingLayerName;
    }
}
