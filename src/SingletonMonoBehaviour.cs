/*
 * Generic MonoBehaviour base with no members; T must be a MonoBehaviour.
 */
using UnityEngine;

public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour {
}
