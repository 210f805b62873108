/*
 * Holds audio clips and takes this GameObject's AudioSource on Start.
 */
using UnityEngine;

public class VSsounds : MonoBehaviour
{
    public AudioClip[] sounds;
    public AudioSource source;
    private void Start()
    {
        // Replaces any Inspector-assigned source; null if none is attached.
        source=GetComponent<AudioSource>();
    }
}
