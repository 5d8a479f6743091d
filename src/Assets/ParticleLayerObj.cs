/*
 * In Awake, copies the inspector sorting layer name and order onto the particle system's renderer,
 * so the particles draw in that layer at that position.
 */
using UnityEngine;

public class ParticleLayerObj : MonoBehaviour {

    private ParticleSystem particle;
    public string          sortingLayerName;
    public int             sortingOrder;

    void Awake()
    {
        particle=this.GetComponent<ParticleSystem>();
        particle.GetComponent<Renderer>().sortingLayerName=this.sortingLayerName;
        particle.GetComponent<Renderer>().sortingOrder=this.sortingOrder;

    }
}
