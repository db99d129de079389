/*
 * A persistent, single audio manager. The first instance survives scene loads and plays background
 * music on two sources, switching between them with mixer snapshot transitions. Later copies,
 * created by scene loads, only tell it to switch to the new scene's music and then destroy
 * themselves. Scene names map to clips, and InGameScene or any unmapped scene means no music.
 * Effects arrive through EventManager events as one-shot clips, cycling movement clips or delayed
 * clips.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

using System.Collections;
using System.Collections.Generic;

public class SoundManager : MonoBehaviour
{ 
    // Mixers
    public AudioMixer bgmMixer;
    public AudioSource bgmSourceA;
    public AudioSource bgmSourceB;
    public AudioMixer sfxMixer;
    public AudioSource sfxSource;
    public AudioSource movementSfxSource;
    public AudioMixerSnapshot ab;
    public AudioMixerSnapshot ba;

    // Clips
    public AudioClip titleBgm;
    public AudioClip menuBgm;
    public AudioClip dungeonBgm;
    public AudioClip lastLevelBgm;
    
    public float transitionTime;

    public static SoundManager instance;

    // Internal
    private Dictionary<string, AudioClip> sceneBgms;
    /// <summary>
    /// currentBgm decides which source counts as live: if it equals bgmSourceA.clip, A is live,
    /// otherwise B.
    /// </summary>
    private AudioClip currentBgm;
    private AudioClip[] moveClips;
    /// <summary>
    /// Kept across calls so successive movement sounds rotate through moveClips.
    /// </summary>
    private int moveIndex;

    // Getter/Setter
    public float BgmVolume
    {
        // Both mixers must expose a parameter named masterVolume; the getter reads the mixer each
        // time rather than a cached value.
        get
        {
            float value = 0;
            bgmMixer.GetFloat("masterVolume", out value);
            return value;
        }
        set
        {
            bgmMixer.SetFloat("masterVolume", value);
        }
    }

    public float SfxVolume
    {
        get
        {
            float value = 0;
            sfxMixer.GetFloat("masterVolume", out value);
            return value;
        }
        set
        {
            sfxMixer.SetFloat("masterVolume", value);
        }
    }

    void Awake()
    {
        // Only the first instance becomes the singleton; because DontDestroyOnLoad keeps it, the
        // copy in each newly loaded scene takes the else branch.
        if (instance == null)
        {
            instance = this;
            sceneBgms = new Dictionary<string, AudioClip> {
                { "TitleMenu", titleBgm },
                { "CharacterCreation", menuBgm },
                { "Mortuary", menuBgm }
            };

            currentBgm = bgmForCurrentScene(SceneManager.GetActiveScene().name);
            // Music starts from a coroutine 0.1 s later, after Persistence.LoadSoundSettings, and
            // always on source A.
            StartCoroutine(PlayBgmDelayed());
            DontDestroyOnLoad(gameObject);
        }
        else
        {   
            // The copy's Awake is how the persistent instance learns of a scene change; returning
            // skips StartListening, so the event handlers are registered once.
            instance.FadeBetweenScenes();
            Destroy(gameObject);
            return;
        }

        instance.StartListening();
    }

    IEnumerator PlayBgmDelayed()
    {
        yield return new WaitForSeconds(0.1f);

        Persistence.LoadSoundSettings();

        if (currentBgm != null)
        {
            bgmSourceA.clip = currentBgm;
            bgmSourceA.Play();
        }
    }

    AudioClip bgmForCurrentScene(string sceneName)
    {
        if (sceneName == "InGameScene")
        {
            return null;
        }

        AudioClip result = null;
        sceneBgms.TryGetValue(sceneName, out result);
        return result;
    }

    void FadeBetweenScenes()
    {
        string sceneName = SceneManager.GetActiveScene().name;

        PlayBgm(bgmForCurrentScene(sceneName));
    }

    public void PlayBgm(AudioClip nextBgm)
    {
        // The same clip means no restart; going from CharacterCreation to Mortuary, for example,
        // keeps menuBgm playing.
        if (currentBgm == nextBgm)
            return;

        if (nextBgm == null)
        {
            FadeOut(nextBgm);
        }
        else
        {
            TransitionTo(nextBgm);
        }
    }

    void TransitionTo(AudioClip nextBgm)
    {
        // The idle source gets the new clip and starts from its beginning, then the matching
        // snapshot is transitioned to over transitionTime; with title music on A, loading Mortuary
        // puts menuBgm on B and uses ab.
        if (currentBgm == bgmSourceA.clip)
        {
            bgmSourceB.clip = nextBgm;
            bgmSourceB.Stop();
            bgmSourceB.Play();
            ab.TransitionTo(transitionTime);
        }
        else
        {
            bgmSourceA.clip = nextBgm;
            bgmSourceA.Stop();
            bgmSourceA.Play();
            ba.TransitionTo(transitionTime);
        }    

        currentBgm = nextBgm;
    }

    /// <summary>
    /// currentBgm becomes null here, so the faded-out clip is no longer treated as current.
    /// </summary>
    void FadeOut(AudioClip nextBgm)
    {
        // Stops and clears the non-live source and moves to the matching snapshot, so the live
        // source keeps its clip and only the snapshot change acts on it.
        if (currentBgm == bgmSourceA.clip)
        {
            bgmSourceB.Stop();
            bgmSourceB.clip = nextBgm;
            ab.TransitionTo(transitionTime);
        }
        else
        {
            bgmSourceA.Stop();
            bgmSourceA.clip = nextBgm;
            ba.TransitionTo(transitionTime);
        }

        currentBgm = nextBgm;
    }

    void StartListening()
    {
        EventManager.StartListeningOneArg("play sfx", PlaySfx);
        EventManager.StartListeningOneArg("play single sfx", PlaySingleSfx);
        EventManager.StartListening("play sfx params", PlaySfxParams);
    }

    void OnDisable()
    {
        EventManager.StopListeningOneArg("play sfx", PlaySfx);
        EventManager.StopListeningOneArg("play single sfx", PlaySingleSfx);
        EventManager.StopListening("play sfx params", PlaySfxParams);
    }

    void PlaySfx(object sfxObject)
    {
        sfxSource.PlayOneShot((AudioClip)sfxObject);
    }

    void PlaySingleSfx(object sfxArrayObject)
    {
        // Each call replaces moveClips with the passed AudioClip[]; a clip plays at half volume
        // only while the movement source is idle, so rapid calls are dropped, and with three clips
        // the index runs 0, 1, 2, 0.
        moveClips = (AudioClip[])sfxArrayObject;
        if (!movementSfxSource.isPlaying)
        {
            movementSfxSource.PlayOneShot(moveClips[moveIndex], 0.5f);
            moveIndex = (moveIndex + 1) % moveClips.Length;
        }
    }

    void PlaySfxParams(Dictionary<string, object> dict)
    {
        object sfx = null;

        // The dictionary needs an AudioClip under "sfx"; "delay" is optional but must be a boxed
        // float, as the unboxing cast fails for other types such as double.
        if (dict.TryGetValue("sfx", out sfx))
        {
            object delayObj = null;
            float delay = 0.0f;

            if (dict.TryGetValue("delay", out delayObj))
            {
                delay = (float)delayObj;
            }

            StartCoroutine(PlayDelayedSfx((AudioClip)sfx, delay));
        }
    }

    IEnumerator PlayDelayedSfx(AudioClip sfx, float delay)
    {
        yield return new WaitForSeconds(delay);

        sfxSource.PlayOneShot(sfx);
    }

    public void StopBgm()
    {
        // StopBgm and StartBgm act on the live source chosen by currentBgm, so StartBgm restarts
        // the clip from its beginning.
        if (currentBgm == bgmSourceA.clip)
        {
            bgmSourceA.Stop();
        }
        else
        {
            bgmSourceB.Stop();
        }
    }

    public void StartBgm()
    {
        if (currentBgm == bgmSourceA.clip)
        {
            bgmSourceA.Play();
        }
        else
        {
            bgmSourceB.Play();
        }
    }
}
