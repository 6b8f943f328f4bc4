/*
 * Declares an empty component, so attaching it adds its type and no behaviour.
 */
using UnityEngine;

public class Deathmark : MonoBehaviour
{
}
