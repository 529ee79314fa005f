using UnityEngine;

/// <summary>
/// The game's sound player, on an object that lives across scenes.
/// </summary>
public class AudioManager : MonoBehaviour
{
    public static AudioManager Instance { get; private set; }

    public AudioSource AudioSource1 { get; private set; }

    void Awake()
    {
        Instance = this;
        AudioSource1 = GetComponent<AudioSource>();
        if (AudioSource1 == null)
        {
            AudioSource1 = gameObject.AddComponent<AudioSource>();
        }
    }
}
