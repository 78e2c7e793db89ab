/*
 * Empty MonoBehaviour with no members or behaviour.
 */
using UnityEngine;

public class test : MonoBehaviour {
}
