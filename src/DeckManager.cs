/*
 * Static deck index and highest deck index, both starting at zero.
 */
using UnityEngine;

public class DeckManager : MonoBehaviour
{
    public static int deckIndex = 0;
    public static int maxDeckIndex = 0;
}
