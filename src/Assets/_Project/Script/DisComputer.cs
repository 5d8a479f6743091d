/*
 * Distance helpers for entities and points in 2D. Every IPosGetter overload reads its pos and
 * hands off to the Vector2 form, so argument order makes no difference.
 */
using UnityEngine;

public class DisComputer {
    static public float distance(IPosGetter entA, IPosGetter entB) {
        return distance(entA.pos, entB.pos);
    }

    static public float distance(IPosGetter ent, Vector2 pos) {
        return distance(ent.pos, pos);
    }

    static public float distance(Vector2 pos, IPosGetter ent) {
        return distance(ent.pos, pos);
    }

    static public float distance(Vector2 posA, Vector2 posB) {
        return Vector2.Distance(posA, posB);
    }



    static public float distanceSqu(IPosGetter entA, IPosGetter entB) {
        return distanceSqu(entA.pos, entB.pos);
    }

    static public float distanceSqu(IPosGetter ent, Vector2 pos) {
        return distanceSqu(ent.pos, pos);
    }

    static public float distanceSqu(Vector2 pos, IPosGetter ent) {
        return distanceSqu(ent.pos, pos);
    }

    /// <summary>
    /// Squared distance skips the square root, for callers that only compare lengths.
    /// </summary>
    static public float distanceSqu(Vector2 posA, Vector2 posB) {
        return Vector2.SqrMagnitude(posA - posB);
    }

    static public bool distance(IPosGetter entA, IPosGetter entB, DisCompare compare, float dis) {
        return distance(entA.pos, entB.pos, compare, dis);
    }

    static public bool distance(IPosGetter ent, Vector2 pos, DisCompare compare, float dis) {
        return distance(ent.pos, pos, compare, dis);
    }

    static public bool distance(Vector2 pos, IPosGetter ent, DisCompare compare, float dis) {
        return distance(ent.pos, pos, compare, dis);
    }

    /// <summary>
    /// Compares the squared length against dis squared to avoid a square root. For (0,0) and (3,4)
    /// with dis 5 both sides are 25, so LessEqual and Equal return true and Less returns false. A
    /// negative dis squares to the same threshold as its positive, and an unlisted DisCompare value
    /// returns false.
    /// </summary>
    static public bool distance(Vector2 posA, Vector2 posB, DisCompare compare, float dis) {
        switch (compare) {
            case DisCompare.Greater:
                return Vector2.SqrMagnitude(posA - posB) > dis * dis;
            case DisCompare.Less:
                return Vector2.SqrMagnitude(posA - posB) < dis * dis;
            case DisCompare.GreaterEqual:
                return Vector2.SqrMagnitude(posA - posB) >= dis * dis;
            case DisCompare.LessEqual:
                return Vector2.SqrMagnitude(posA - posB) <= dis * dis;
            case DisCompare.Equal:
                return Vector2.SqrMagnitude(posA - posB) == dis * dis;
            default:
                return false;
        }
    }




}
