/*
 * Contract for any object exposing a read-only 2D position through pos.
 */
using UnityEngine;

public interface IPosGetter
{
    Vector2 pos { get; }
}
