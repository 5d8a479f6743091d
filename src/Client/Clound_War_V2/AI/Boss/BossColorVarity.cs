/*
 * Pulses the `_Val` property on every sprite of the linked `CharacterAnimAdapter`. `Start`
 * switches each sprite material to the HSV sprite shader and sets a fixed hue and saturation.
 * `Update` then moves `value` back and forth between `minValue` and `maxValue` and writes it out
 * every frame.
 */
using UnityEngine;

public class BossColorVarity : MonoBehaviour
{
    public Material mat;
    public float minValue = 1;
    public float maxValue = 2;
    public float feq = 0.5f;
    public CharacterAnimAdapter caa;

    private float value;
    private bool isIncrease = true;

    public float customColor;
    public float customSaturation;

    [HideInInspector]
    public bool isWork;
    private void Start()
    {
        for (int i = 0; i < caa.sprites.Length; i++)
        {
            caa.sprites[i].material.shader = Shader.Find("Sprites/HSV Default");
        }

        // `isWork` is set here, so the pulse begins on the first `Update` after `Start`.
        isWork = true;
        value = minValue;

        for (int i = 0; i < caa.sprites.Length; i++)
        {
            caa.sprites[i].GetComponent<Renderer>().material.SetFloat("_Hue", customColor);
            caa.sprites[i].GetComponent<Renderer>().material.SetFloat("_Sat", customSaturation);
        }
    }

    // Update is called once per frame
    private void Update()
    {
        if (isWork)
        {
            if (isIncrease)
            {
                // `value` rises at `feq` per second; with the defaults 1, 2 and 0.5, a full climb
                // takes 2 seconds and a full up-and-down cycle 4 seconds.
                value += feq * Time.deltaTime;

                if (value >= maxValue)
                {
                    value = maxValue;
                    isIncrease = false;
                }
            }
            else
            {
                value -= feq * Time.deltaTime;

                if (value <= minValue)
                {
                    isIncrease = true;
                    value = minValue;
                }
            }
        }
        else
        {
            // With `isWork` off, the pulse is held at `minValue` and set to rise, so it restarts
            // from the bottom when switched back on; `_Val` is still written below.
            isIncrease = true;
            value = minValue;
        }

        for (int i = 0; i < caa.sprites.Length; i++)
        {
            caa.sprites[i].GetComponent<Renderer>().material.SetFloat("_Val", value);
        }
    }
}
