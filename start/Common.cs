// What every scene holds (camera, event system) and the persistent objects that TitleMenu makes.
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;

namespace Start {
  public static partial class Scenes {
    /// The main camera and the event system that every scene has.
    public static void Basics() {
      GameObject camera = Make.Object("Main Camera");
      camera.tag = "MainCamera";
      camera.AddComponent<Camera>().orthographicSize = 7f;
      Make.Add<EventSystem>("EventSystem");
    }

    /// The singletons that live from TitleMenu on (each destroys a later duplicate of itself).
    public static void Persistent() {
      Make.Add<EventManager>("EventManager");
      GameObject gameManager = Make.Object("GameManager");
      gameManager.AddComponent<GameManager>().capturedYokai = -1;
      gameManager.AddComponent<DeviceChange>();
      Make.Add<LocalizationManager>("LocalizationManager");
      Sound();
      Prefabs.YokaiIndex();
    }

    /// A SoundManager copy: the first one persists; a later one hands its scene's music over.
    public static SoundManager Sound() {
      SoundManager sound = Make.Add<SoundManager>("SoundManager");
      sound.bgmMixer = new AudioMixer();
      sound.sfxMixer = new AudioMixer();
      sound.bgmSourceA = Make.Add<AudioSource>("bgmSourceA", sound.transform);
      sound.bgmSourceB = Make.Add<AudioSource>("bgmSourceB", sound.transform);
      sound.sfxSource = Make.Add<AudioSource>("sfxSource", sound.transform);
      sound.movementSfxSource = Make.Add<AudioSource>("movementSfxSource", sound.transform);
      sound.ab = new AudioMixerSnapshot();
      sound.ba = new AudioMixerSnapshot();
      sound.titleBgm = new AudioClip("titleBgm");
      sound.menuBgm = new AudioClip("menuBgm");
      sound.dungeonBgm = new AudioClip("dungeonBgm");
      sound.lastLevelBgm = new AudioClip("lastLevelBgm");
      sound.transitionTime = 1f;
      return sound;
    }
  }
}
