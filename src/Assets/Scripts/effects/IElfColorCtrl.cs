/*
 * Contract for any object whose alpha can be set from a float.
 */
using UnityEngine;
using LitJson;

public interface IElfColorCtrl
{
    void setAlpha(float alpha);
}
