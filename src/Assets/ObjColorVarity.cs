/*
 * Once, at Start, switches the sprite's material to an HSV sprite shader and writes hue, value,
 * saturation and tint from the inspector fields. Without a SpriteRenderer on the object, nothing
 * changes.
 */
using UnityEngine;

public class ObjColorVarity : MonoBehaviour {
    public float              customColor = 0.0f;
    public float              customSat = 1.0f;
    public float              customValue = 0.0f;
    public Color              custonTexColor = Color.white;
    private SpriteRenderer    sr;

    void Start(){
        sr = this.gameObject.GetComponent<SpriteRenderer>();

        if (sr) {
            // Reading .material gives this renderer its own material copy, so other sprites keep
            // their shader and values. Shader.Find needs the shader to be included in the build.
            sr.material.shader = Shader.Find ("Sprites/HSV Default");
            this.GetComponent<Renderer> ().material.SetFloat ("_Hue", customColor);
            this.GetComponent<Renderer> ().material.SetFloat ("_Val", customValue);
            this.GetComponent<Renderer> ().material.SetFloat ("_Sat", customSat);
            this.GetComponent<Renderer> ().material.SetColor ("_Color", custonTexColor);
        }
    }

}
