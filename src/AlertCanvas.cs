/*
 * Plays the attached audio source every time the object is enabled.
 */
using UnityEngine;

public class AlertCanvas : MonoBehaviour
{
    AudioSource alertAs;
    void Awake()
    {
        alertAs = GetComponent<AudioSource>();
    }
    void OnEnable()
    {
        alertAs.Play();
    }
}
