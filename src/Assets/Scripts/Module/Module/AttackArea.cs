/*
 * Circular trigger whose radius is taken from size in Start, so later changes to size have no
 * effect. Each entity that enters is passed to onCollideAct once, and the object destroys itself
 * when lifeTime runs out or isDead is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// 近戰攻擊的判定範圍(只在server):碰到的實體交給onCollideAct,時間到或isDead就消失
public class AttackArea : MonoBehaviour
{
    public Action<AttackArea, Entity> onCollideAct;
    public float lifeTime;
    public float size = 0.5f;//半徑
    public Entity owner;
    public UseSkillRequest request;
    public bool isDead;

    List<Entity> hitList = new List<Entity>();//每個實體只打一次

    void Start()
    {
        GetComponent<CircleCollider2D>().radius = size;
    }

    void Update()
    {
        lifeTime -= Time.deltaTime;
        if (lifeTime <= 0 || isDead)
        {
            // Also set on timeout, so trigger events that arrive before destruction are ignored.
            isDead = true;
            Destroy(gameObject);
        }
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        Entity ent = col.GetComponent<Entity>();
        if (isDead || ent == null || hitList.Contains(ent))
        {
            return;
        }
        hitList.Add(ent);
        if (onCollideAct != null)
        {
            onCollideAct(this, ent);
        }
    }
}
