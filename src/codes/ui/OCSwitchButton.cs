using UnityEngine;
using Selletro;

public class OCSwitchButton : MonoBehaviour
{

    void Start()
    {

    }

    void Update()
    {
    }
}
