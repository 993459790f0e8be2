/*
 * Plays one-shot sound effects through the AudioSource on its own GameObject and exposes itself as
 * the static Instance. Each Play method sets its clip and plays it without looping, so a new
 * effect cuts off one still playing. Setting Muted to true stops every AudioSource found in the
 * scene, music included. Unmuting starts nothing.
 */
using UnityEngine;

public class SoundFxManager : MonoBehaviour {
    [SerializeField]
    AudioClip mAudioClipExplosao;
    [SerializeField]
    AudioClip mAudioClipTiro;
    [SerializeField]
    AudioClip mAudioClipVitoria;
    [SerializeField]
    AudioClip mAudioClipDerrota;
    [SerializeField]
    AudioClip mAudioClipBotao;

    bool muted=false;

    private void Awake()
    {
        // The last instance to run Awake becomes Instance, and DontDestroyOnLoad keeps its object
        // across scene loads.
        Instance = this;
        DontDestroyOnLoad(this);
    } 

    public static SoundFxManager Instance
    {
        get;
        private set;
    }

    public bool Muted
    {
        get
        {
            return muted;
        }
        set
        {
            muted = value;
            // Only muting acts at once; setting false just lets later Play calls through.
            if (value) StopAllAudio();
        }
    }

    



    public void PlayExplosion()
    {
        if(!Muted)
        {
            // An AudioSource must already be on this object, because nothing here adds one.
            GetComponent<AudioSource>().loop = false;
            GetComponent<AudioSource>().clip = mAudioClipExplosao;
            GetComponent<AudioSource>().Play();
        }
    }

    public void PlayTiro()
    {
        if (!Muted)
        {
            GetComponent<AudioSource>().loop = false;
            GetComponent<AudioSource>().clip = mAudioClipTiro;
            GetComponent<AudioSource>().Play();
        }
    }

    public void PlayVitoria()
    {
        if (!Muted)
        {
            GetComponent<AudioSource>().loop = false;
            GetComponent<AudioSource>().clip = mAudioClipVitoria;
            GetComponent<AudioSource>().Play();
        }
    }

    public void PlayDerrota()
    {
        if (!Muted)
        {
            GetComponent<AudioSource>().loop = false;
            GetComponent<AudioSource>().clip = mAudioClipDerrota;
            GetComponent<AudioSource>().Play();
        }
    }

    public void PlayBotao()
    {
        if (!Muted)
        {
            GetComponent<AudioSource>().loop = false;
            GetComponent<AudioSource>().clip = mAudioClipBotao;
            GetComponent<AudioSource>().Play();
        }
    }

    void StopAllAudio()
    {
        // FindObjectsOfType returns only sources on active objects, so sources on inactive objects
        // keep their state.
        AudioSource[] audios = FindObjectsOfType(typeof(AudioSource)) as AudioSource[];
        foreach (AudioSource audio in audios)
        {
            audio.Stop();
        }
    }
}
