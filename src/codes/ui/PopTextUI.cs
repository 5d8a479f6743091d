/*
 * Floating text that copies the alpha field into its colour each frame and destroys itself once
 * time reaches lifeTime.
 */
using UnityEngine;

public class PopTextUI : UIBase
{
    public float alpha;
    public TextMesh textMesh;

    [HideInInspector]
    public float time;

    public float lifeTime;

    public bool isPop;

    void Update()
    {
        var color = textMesh.color;
        color.a = alpha;
        textMesh.color = color;
        time += Time.deltaTime;
        if (time >= lifeTime)
            Destroy(gameObject);
    }

    public void setColor(Color color)
    {
        // The alpha of the colour passed here is replaced by the alpha field on the next Update.
        textMesh.color = color;
    }

    public void setValue(string sign, float value)
    {
        // Sign and value are joined directly: sign "-" and value 12 show "-12".
        textMesh.text = sign + value;
    }
}
