using UnityEngine;

public class SFXManager : MonoBehaviour
{
    private static SFXManager instance;

    /// <summary>
    /// One clip per SFX value, in the enum's order.
    /// </summary>
    [SerializeField] private AudioClip[] clips;

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Calls before Awake are ignored.
    /// </summary>
    public static void Play(SFX sfx, float volume, float pitch)
    {
        if (instance == null)
            return;

        AudioSource source = instance.GetComponent<AudioSource>();
        source.pitch = pitch;
        source.PlayOneShot(instance.clips[(int)sfx], volume);
    }
}
