/*
 * Shows a Bullet entity. On start it sizes the circle collider to the bullet's radius and gathers
 * sprites and particles. Each frame it tries to attach the skill's effect prefab until one exists.
 * When the skill rotates the bullet, the effect sits under effectLayer, which is turned to the
 * bullet's direction at spawn and again on every rotate event.
 */
using UnityEngine;

public class BulletView : EntityView {

    protected Bullet bullet;

    public Transform effectLayer;

    private GameObject effectPrefab;

    protected override void start()
    {
        base.start();

        this.bullet = target as Bullet;

        bullet.onChangeRotate += changeRotate;

        (GetComponent<Collider2D>() as CircleCollider2D).radius = bullet.radius;

        setupSprites();

        setupParticles();
    }

    private void setup()
    {
        if (bullet.skill == null)
        {
            return;
        }
        if (bullet.skill.prefab == null)
        {
            return;
        }
        // effectPrefab doubles as the done flag: once an instance exists, later frames skip all
        // work, and a failed Instantiate leaves it null so the next frame tries again.
        if (effectPrefab != null)
        {
            return;
        }

        effectPrefab = GameObject.Instantiate(bullet.skill.prefab) as GameObject;
        if(effectPrefab == null)
        {
            return;
        }

        if (bullet.skill.rotateBullet)
        {
            effectPrefab.transform.parent = this.effectLayer;
            effectPrefab.transform.localPosition = Vector3.zero;
            float degree = MyUtility.v2ToAngle(bullet.dir);
            this.effectLayer.transform.localRotation = Quaternion.Euler(0, 0, degree);
        }
        else
        {
            effectPrefab.transform.parent = this.transform;
            effectPrefab.transform.localPosition = Vector3.zero;
        }
    }

    private void changeRotate()
    {
        if (bullet.skill != null && bullet.skill.rotateBullet)
        {
            float degree = MyUtility.v2ToAngle(bullet.dir);
            this.effectLayer.transform.localRotation = Quaternion.Euler(0, 0, degree);
        }
    }

    protected override void update()
    {
        setup();
    }
}
