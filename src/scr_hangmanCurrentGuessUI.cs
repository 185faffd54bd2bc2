using UnityEngine;

// The time attack's panel for the phones' current guess; the host state only keeps a reference to it.
public class scr_hangmanCurrentGuessUI : MonoBehaviour
{
}
