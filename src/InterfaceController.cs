/*
 * An empty MonoBehaviour that adds no state or behaviour to its GameObject.
 */
using UnityEngine;

public class InterfaceController : MonoBehaviour {
}
