/*
 * Owns the entity status bars: createBar instantiates and registers one, lateUpdate places each at
 * its entity's screen position, and bars whose entity is gone are destroyed and removed. Game end
 * destroys and forgets all of them.
 */
using UnityEngine;
using System.Collections.Generic;

public class EntityStateUI : MyPanel {
    public const float barShowTime = 1.2f;
    const float barGradualTime = 0.2f;

    public EntityStateBar barPrefab;
    List<EntityStateBar> barList = new List<EntityStateBar>();

    protected override void start() {
        base.start();
        clearContainer(this);
    }

    protected override void onGameEnd() {
        base.onGameEnd();
        foreach (var b in barList) {
            if (b && b.gameObject) {
                Destroy(b.gameObject);
            }
        }
        barList.Clear();
    }

    protected override void lateUpdate() {
        base.lateUpdate();
        // Walking backwards keeps the remaining indices valid while RemoveAt drops entries.
        for (int i = barList.Count - 1; i >= 0; i--) {
            EntityStateBar bar = barList[i];
            // A destroyed entity tests false, which sends its bar to cleanup.
            if (bar.ent) {
                Vector3 v = bar.ent.pos;
                v.z = 0;
                Vector2 pos = Camera.main.WorldToScreenPoint(v);
                // The bar sits 8 pixels below the entity point and is snapped to whole pixels.
                pos.y -= 8;

                pos.x = Mathf.RoundToInt(pos.x);
                pos.y = Mathf.RoundToInt(pos.y);
                bar.transform.localPosition = pos;
            } else {
                Destroy(bar.gameObject);
                barList.RemoveAt(i);
            }
        }
    }

    public EntityStateBar createBar(Entity ent) {
        EntityStateBar bar = Instantiate(barPrefab);
        bar.setParent(transform);
        bar.ent = ent;
        barList.Add(bar);
        return bar;
    }
}
