using UnityEngine;

/// <summary>
/// Plays the game's sounds: one looping background track and one-shot sounds, each clip loaded
/// through ResMgr from "sound/" plus its name. A name with no clip is skipped.
/// </summary>
public class AudioManager : MonoBehaviour
{
    public static AudioManager Instance;
    private const string SoundPath = "sound/";
    private AudioSource backSource;
    private AudioSource onceSource;

    private void Awake()
    {
        Instance = this;
        this.backSource = base.gameObject.AddComponent<AudioSource>();
        this.backSource.loop = true;
        this.backSource.playOnAwake = false;
        this.onceSource = base.gameObject.AddComponent<AudioSource>();
        this.onceSource.playOnAwake = false;
    }
    /// <summary>
    /// Replaces the background track; a missing clip leaves the current track playing.
    /// </summary>
    public void PlaySoundBack(string name, float vol)
    {
        AudioClip clip = this.GetClip(name);
        if (clip == null)
        {
            return;
        }
        this.backSource.Stop();
        this.backSource.clip = clip;
        this.backSource.volume = vol;
        this.backSource.Play();
    }
    public void PlaySoundOnce(string name, float vol)
    {
        AudioClip clip = this.GetClip(name);
        if (clip == null)
        {
            return;
        }
        this.onceSource.PlayOneShot(clip, vol);
    }
    public void StopSoundBack()
    {
        this.backSource.Stop();
    }
    /// <summary>
    /// Loads the clips ahead into ResMgr's cache, so the first play does not wait for a load.
    /// </summary>
    public void PreloadAudio(params string[] names)
    {
        string[] paths = new string[names.Length];
        for (int i = 0; i < names.Length; i++)
        {
            paths[i] = SoundPath + names[i];
        }
        Singleton<ResMgr>.Instance.PreloadAsset(paths);
    }
    private AudioClip GetClip(string name)
    {
        return Singleton<ResMgr>.Instance.GetObj(SoundPath + name, true) as AudioClip;
    }
}
