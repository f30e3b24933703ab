/*
 * Empty MonoBehaviour component; it adds no behaviour to its GameObject.
 */
using UnityEngine;

public class StructureMaster : MonoBehaviour
{
}
