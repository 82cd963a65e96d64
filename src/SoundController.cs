using UnityEngine;

/// <summary>Plays the game's sounds through the scene's AudioSource. The clips' art is missing: they are blank.</summary>
public class SoundController : MonoBehaviour
{
    public static SoundController Instance;
    public AudioClip DealCard;
    public AudioClip SortCard;
    public AudioClip Win;
    public AudioClip Lose;

    void Awake()
    {
        Instance = this;
    }

    public static void play(AudioClip clip, float volume, float pitch)
    {
        AudioSource source = Instance.GetComponent<AudioSource>();
        source.pitch = pitch;
        source.PlayOneShot(clip, volume);
    }
}
