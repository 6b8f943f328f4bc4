/*
 * Declares an empty Unity component; attaching it to a GameObject adds no behavior.
 */
using UnityEngine;

public class LastLoadingManager : MonoBehaviour
{
}
