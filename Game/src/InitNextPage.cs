/*
 * Enables the referenced ReadXML two seconds after Start and passes through its Finished flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InitNextPage : MonoBehaviour
{
    public ReadXML xml;

    public bool Finished
    {
        get { return xml.Finished; }
    }

    IEnumerator Start()
    {
        yield return new WaitForSeconds(2);
        xml.enabled = true;
    }
}
