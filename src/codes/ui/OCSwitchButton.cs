/*
 * Empty MonoBehaviour; its Start and Update do nothing.
 */
using UnityEngine;

public class OCSwitchButton : MonoBehaviour
{

    void Start()
    {

    }

    void Update()
    {
    }
}
