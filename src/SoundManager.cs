/*
 * Plays looping background music through its own AudioSource: a menu clip, or an in-game clip
 * chosen by the current level's campaign. It exposes itself as the static Instance. Muting stops
 * every AudioSource found in the scene and clears this source's clip. Unmuting restarts the
 * in-game music whichever scene is showing.
 */
using peldador.Utils;
using System;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class SoundManager : MonoBehaviour
{

    [SerializeField]
    AudioClip mAudioClipMenu;
    [SerializeField]
    AudioClip mAudioClipDerrota;
    [SerializeField]
    AudioClip[] _inGameAudios;


    private bool muted=false;

    public bool Muted
    {
        get
        {
            return muted;
        }
        set
        {
            muted = value;

            if (value)
                StopAllAudio();
            else
                PlayGameMusic();

        }
    }

    public static SoundManager Instance
    {
        get;
        private set;
    }

    private void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(this);
    }

    #region Menu
    public void PlayMenuMusic()
    {
        // Before the menu clip starts, every playing source is stopped, sound effects included.
        if (this.mAudioClipMenu != null && !Muted)
        {
            StopAllAudio();

            GetComponent<AudioSource>().clip = mAudioClipMenu;
            GetComponent<AudioSource>().loop = true;
            GetComponent<AudioSource>().Play();
        }
    }
    #endregion

    #region Game
    public void PlayGameMusic()
    {
        var audioToPlay = GetGameMusicToPlay();

        // If the chosen clip is already set on the source, nothing restarts, so repeat calls
        // within the same campaign leave the track playing.
        if (this.mAudioClipMenu != null && !Muted&&GetComponent<AudioSource>().clip!=audioToPlay)
        {
            StopAllAudio();

            GetComponent<AudioSource>().loop = true;
            GetComponent<AudioSource>().clip = audioToPlay;
            GetComponent<AudioSource>().Play();
        }
    }

    private AudioClip GetGameMusicToPlay()
    {
        var faseAtual = Util.GetNumeroFase();
        // These are the campaign start levels from Enums.InitialLevelNumberOfCampaign, sorted
        // ascending; index i pairs with _inGameAudios[i].
        var phasePartition = IEnumerableExtensions.ToArray(Enum.GetValues(typeof(Enums.InitialLevelNumberOfCampaign)).Cast<int>().NewOrderBy(value => value));

        // Scans from the highest start down and takes the first start not above the current level.
        // Example: starts 1, 11 and 21 with level 15 pick index 1. A level below every start
        // returns null.
        for(int i=phasePartition.Length-1;i>=0;--i)
            if (faseAtual >= phasePartition[i])
                return _inGameAudios[i];
        return null;
    }
    #endregion

    public void StopAllAudio()
    {
        AudioSource[] audios = FindObjectsOfType(typeof(AudioSource)) as AudioSource[];
        foreach (AudioSource audio in audios)
        {
            audio.Stop();
        }

        // Clearing the clip lets the same-clip check in PlayGameMusic pass on the next call.
        GetComponent<AudioSource>().clip = null;
    }
}
