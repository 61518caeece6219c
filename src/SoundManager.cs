/*
 * Keeps one sound player alive across scenes: the first instance registers itself and survives
 * loads, and any later copy destroys itself in Awake. Effects and music play on two separate
 * AudioSources, so stopping or pausing music never cuts an effect. The status saved in PlayerPrefs
 * is read once in Awake and gates both paths: PlaySound skips only status 1, while PlayMusic plays
 * only under status 0. The sources exist only after Awake, so other calls before then reach null
 * sources.
 */
using UnityEngine;

/// <summary>
/// One copy persists across scenes, like GlobalGameHelper. Sound states: 0 all on, -1 music off,
/// 1 all off, kept in PlayerPrefs "SoundStatus".
/// </summary>
public class SoundManager : MonoBehaviour
{
    public static SoundManager instance;

    public AudioClip hitButton;
    public AudioClip errorAudio;
    public AudioClip scoreAudio;
    public AudioClip moveAudio;
    public AudioClip gameOver;
    public AudioClip gameOverSuccess;
    public AudioClip beginMusic;
    public AudioClip gameMusic;

    public int soundStatus;
    //	0 no music, 1 beginMusic plays from the first tap on, 2 gameMusic plays during a game only
    public int soundMusicType = 1;

    AudioSource musicSource;
    AudioSource soundSource;

    void Awake()
    {
        // A copy placed in a later scene is removed here, before it can replace instance or add a
        // second pair of sources.
        if (instance)
        {
            DestroyImmediate(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);

        musicSource = gameObject.AddComponent<AudioSource>();
        GameObject tSound = new GameObject("SoundEffects");
        tSound.transform.SetParent(transform, false);
        soundSource = tSound.AddComponent<AudioSource>();
        soundStatus = PlayerPrefs.GetInt("SoundStatus", 0);
    }

    public void Config(int mStatus)
    {
        // Only the stored status changes; music that is already playing keeps playing until Stop
        // or PauseMusic is called.
        soundStatus = mStatus;
        PlayerPrefs.SetInt("SoundStatus", mStatus);
        PlayerPrefs.Save();
    }

    public void PlaySound(AudioClip mClip, bool mStopSounds = false, bool mOneShot = true, float mVolume = 1f)
    {
        // Status -1 still lets effects through, and a null clip is skipped instead of being handed
        // to the source.
        if (soundStatus == 1 || mClip == null) return;

        if (mStopSounds)
        {
            soundSource.Stop();
        }
        if (mOneShot)
        {
            soundSource.PlayOneShot(mClip, mVolume);
        }
        else
        {
            soundSource.clip = mClip;
            soundSource.Play();
        }
    }

    public void PlayMusic(AudioClip mClip, bool mLoop)
    {
        if (soundStatus != 0 || mClip == null) return;

        musicSource.clip = mClip;
        musicSource.loop = mLoop;
        musicSource.Play();
    }

    public void Stop()
    {
        musicSource.Stop();
    }

    public void PauseMusic()
    {
        musicSource.Pause();
    }

    public void ResumeMusic()
    {
        musicSource.UnPause();
    }

    public bool IsMusicOn()
    {
        // Gives false while the music is paused, because a paused AudioSource does not report
        // isPlaying.
        return musicSource.isPlaying;
    }
}
