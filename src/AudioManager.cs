/*
 * Plays background music and sound effects from one object that survives scene loads. Clips are
 * loaded from Resources on first use and cached under the requested name. Music runs on two
 * looping sources: CurrentAudioSource is the one in use and SubAudioSource is the other, so a
 * crossfade can fade the old one out while the new clip fades in on the spare. Fades are
 * coroutines whose enumerators are kept in fields, so later play and stop calls can halt them
 * first. Effects use a one-shot source, a looping source and a growing pool of pitched sources,
 * all scaled by a volume set in tenths from saved config.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class AudioManager : MonoBehaviour
{
    //BGM・SEを制御するクラス

    private static AudioManager instance;//シングルトン

    private bool bgmMuteMode;//BGMミュートモード
    /// <summary>
    /// When true, each SE play method returns at once; SetSeMuteMode is private, so only this class
    /// changes it.
    /// </summary>
    private bool seMuteMode;//SEミュートモード
    [Range(0f, 1f)]
    private float TargetVolume = 0.8f;//BGMのターゲットボリューム　この値とCrossFadeの値を比較して高い方を採用する
    /// <summary>
    /// BGM volume at config value 10; SetBgmVolume scales it by tenths into TargetVolume.
    /// </summary>
    private float defaultVolume = 0.8f;
    /// <summary>
    /// Multiplier for every SE play, set in tenths by SetSeVolume.
    /// </summary>
    private float seVolume = 1.0f;

    /// <summary>
    /// Reads never return null: a missing manager is found in the scene or created, and
    /// AddComponent runs the new component's Awake, which builds all sources.
    /// </summary>
    public static AudioManager Instance
    { //インスタンスに何か入力されているかを確認して、空の場合は自身を入れる
        get
        {
            if (instance == null)
            {
                instance = (AudioManager)FindObjectOfType(typeof(AudioManager));
                if (instance == null)
                {
                    instance = new GameObject("AudioManager").AddComponent<AudioManager>();
                }
            }

            return instance;
        }
    }

    [System.NonSerialized]
    public AudioSource CurrentAudioSource;//BGM用AudioSource
    [System.NonSerialized]
    public AudioSource SeAudioSource;//SE用AudioSource

    public Dictionary<string, AudioSource> PitchChangeSeAudioSource;

    public AudioSource LoopSeAudioSource;

    /// <summary>
    /// Holds the two BGM sources made in Awake; SubAudioSource picks whichever one is not current.
    /// </summary>
    private List<AudioSource> AudioSources;//ループAudioSource用
    [System.NonSerialized]
    public float TimeToFade = 1.0f;//BGMのフェードインアウトの秒数を設定する変数
    private Dictionary<string, AudioClip> BgmAudioClipDict;//BGMのAudioClipキャッシュ用辞書
    private Dictionary<string, AudioClip> SeAudioClipDict;//SEのAudioClipキャッシュ用辞書
    [Range(0f, 1f)]
    public float CrossFadeRatio = 1.0f;//クロスフェードする際の最大ボリュームの比率の変更可能な変数　この値は0以上1以下でTargetVolumeの値に影響を受ける　１にすると小さくなることはない
    public List<AudioSource> SeAudioSourcePitchChangeList = new List<AudioSource>();

    private float _bgmConfigVolume = 0.5f;
    private float _seConfigVolume = 0.5f;

    /// <summary>
    /// Enumerators of the running fades, kept so stopFadeIn and stopFadeOut can halt them; each
    /// fade clears its own field when it finishes.
    /// </summary>
    private IEnumerator fadeOutCoroutine = null;
    private IEnumerator fadeInCoroutine = null;
    /// <summary>
    /// Clip and position captured by SaveCurrentBgm; ResumeSavedBgm leaves them set, so one save
    /// can be resumed more than once.
    /// </summary>
    private AudioClip _tempBgmClip = null;
    private float _tempBgmTime = 0;

    /// <summary>
    /// Returns the first BGM source that is not CurrentAudioSource, so with no current source it is
    /// AudioSources[0], and null before Awake has built the list.
    /// </summary>
    public AudioSource SubAudioSource
    {
        get
        {
            if (AudioSources == null)
                return null;
            for (var i = 0; i < AudioSources.Count; ++i)
            {
                if (AudioSources[i] != CurrentAudioSource)
                    return AudioSources[i];
            }
            return null;
        }
    }

    public void Awake()
    {
        // A second manager, for example one placed in a later scene, finds Instance already
        // pointing at the first and destroys its own GameObject before adding any source.
        if (this != Instance)//すでにインスタンスがある場合は削除する
        {
            Destroy(this.gameObject);
            return;
        }

        DontDestroyOnLoad(this.gameObject);//場面が切り替わっても削除されないようにDontDestroyOnloadを利用する。

        //BGM用(ループ再生)
        //必ず２だと想定している
        AudioSources = new List<AudioSource>();
        AudioSources.Add(gameObject.AddComponent<AudioSource>());
        AudioSources.Add(gameObject.AddComponent<AudioSource>());
        foreach (AudioSource audioSource in AudioSources)
        {
            audioSource.playOnAwake = false;
            // Both start silent; PlayBgm or fadeIn set the volume when a clip starts.
            audioSource.volume = 0;
            audioSource.loop = true;
        }

        //SE用
        SeAudioSource = gameObject.AddComponent<AudioSource>();
        SeAudioSource.playOnAwake = false;
        SeAudioSource.volume = 1;
        SeAudioSource.loop = false;

        //ループSE用
        LoopSeAudioSource = gameObject.AddComponent<AudioSource>();
        LoopSeAudioSource.playOnAwake = false;
        LoopSeAudioSource.volume = 1;
        LoopSeAudioSource.loop = true;

        //SE用(PitchChange)
        for (int i = 0; i < 3; i++)
        {
            // Three pitched-SE sources are ready up front; PlaySeWithPitch adds more when all are
            // busy.
            this.ReadyNewAudioSourceForSeWithPitch();
        }

        BgmAudioClipDict = new Dictionary<string, AudioClip>();
        SeAudioClipDict = new Dictionary<string, AudioClip>();

        // 有効な AudioListener が存在しない場合は追加する
        if (FindObjectsOfType(typeof(AudioListener)).All((o) => { return !((AudioListener)o).enabled; }))
        {
            // All is true on an empty set too, so a scene with no listener at all gets one here,
            // as does a scene whose listeners are all disabled.
            gameObject.AddComponent<AudioListener>();
        }

        // Runs last, after the sources exist; CurrentAudioSource is still null, so it only sets
        // TargetVolume and seVolume.
        InitConfigVolume();
    }

    /// <summary>
    /// Adds a non-looping source to the pitch pool and returns it; pool entries are never removed.
    /// </summary>
    private AudioSource ReadyNewAudioSourceForSeWithPitch()
    {
        //SE用(PitchChange)
        AudioSource seAudioSource = gameObject.AddComponent<AudioSource>();
        seAudioSource.playOnAwake = false;
        seAudioSource.volume = 1;
        seAudioSource.loop = false;

        SeAudioSourcePitchChangeList.Add(seAudioSource);

        return seAudioSource;
    }

    /// <summary>
    /// Starts a clip from its beginning at full TargetVolume with no fade. Because
    /// StopBgmImmediately clears the current source, SubAudioSource yields the first of the two, so
    /// this always plays on AudioSources[0].
    /// </summary>
    public void PlayBgm(string bgmName)
    {
        // Under Define's debug mode with its BGM mute flag, this and the other BGM play and stop
        // methods return without touching any source.
        if (Define.DEBUG_MODE && Define.IS_BGM_MUTE)
        {
            return;
        }

        // isExistBgm loads and caches the clip, which makes the dictionary lookups below valid.
        if (!isExistBgm(bgmName))
        {
            Debug.LogError(string.Format("BGM名[{0}]が見つかりません。", bgmName));
            return;
        }

        //同じ音楽なら再挑戦しない
        if (CurrentAudioSource != null &&
        CurrentAudioSource.clip == BgmAudioClipDict[bgmName])
        {
            return;
        }

        //もしフェードイン、アウトしているなら止める
        stopFadeOut();
        stopFadeIn();

        //いま鳴っているBGMを止める
        StopBgmImmediately();

        CurrentAudioSource = SubAudioSource;
        CurrentAudioSource.clip = BgmAudioClipDict[bgmName];
        CurrentAudioSource.volume = TargetVolume;
        CurrentAudioSource.time = 0f;
        CurrentAudioSource.Play();
    }

    /// <summary>
    /// Fades the current music out over TimeToFade while the new clip fades in from 0 on the other
    /// source. The fade-in waits TimeToFade × (1 − CrossFadeRatio): with TimeToFade 1 and ratio 1
    /// both fades overlap fully, with ratio 0.5 the new music starts 0.5 s after the old begins
    /// fading, and with ratio 0 it starts as the old one reaches silence.
    /// </summary>
    public void PlayBgmCrossFade(string bgmName)
    {
        if (Define.DEBUG_MODE && Define.IS_BGM_MUTE)
        {
            return;
        }

        if (!isExistBgm(bgmName))
        {
            Debug.LogError(string.Format("BGM名[{0}]が見つかりません。", bgmName));
            return;
        }

        //同じ音楽なら再挑戦しない
        if (CurrentAudioSource != null &&
        CurrentAudioSource.clip == BgmAudioClipDict[bgmName])
        {
            return;
        }

        //もしフェードイン、アウトしているなら止める
        stopFadeOut();
        stopFadeIn();
        // StopBgm leaves CurrentAudioSource on the old source while it fades, so SubAudioSource
        // below picks the other one.
        StopBgm();

        var fadeDuration = this.TimeToFade * (1f - this.CrossFadeRatio);

        CurrentAudioSource = SubAudioSource;
        CurrentAudioSource.clip = BgmAudioClipDict[bgmName];
        // The clip is not started here; fadeIn calls Play once its delay has passed.
        CurrentAudioSource.time = 0f;

        fadeInCoroutine = fadeIn(CurrentAudioSource, TimeToFade, 0, fadeDuration);
        StartCoroutine(fadeInCoroutine);
    }

    /// <summary>
    /// Fades the current music, when there is one, from its present volume to 0; fadeOut then stops
    /// it and clears its clip. A duration of 0, the default, means TimeToFade, so
    /// StopBgmImmediately is the way to stop instantly.
    /// </summary>
    public void StopBgm(float duration = 0)
    {
        if (Define.DEBUG_MODE && Define.IS_BGM_MUTE)
        {
            return;
        }

        //もしフェードイン、アウトしているなら止める
        stopFadeOut();
        stopFadeIn();

        if (duration == 0)
        {
            duration = TimeToFade;
        }

        if (CurrentAudioSource != null)
        {
            fadeOutCoroutine = fadeOut(CurrentAudioSource, duration, CurrentAudioSource.volume, 0);
            StartCoroutine(fadeOutCoroutine);
        }
    }

    /// <summary>
    /// Stops both BGM sources, not only the current one, so a source still fading out from a
    /// crossfade is cut as well, and leaves no current source.
    /// </summary>
    public void StopBgmImmediately()
    {
        if (Define.DEBUG_MODE && Define.IS_BGM_MUTE)
        {
            return;
        }

        //もしフェードイン、アウトしているなら止める
        stopFadeOut();
        stopFadeIn();

        //フェードコルーチンを止める
        fadeInCoroutine = null;
        fadeOutCoroutine = null;

        //AudioSourceを止める
        foreach (AudioSource audioSource in AudioSources)
        {
            audioSource.Stop();
        }

        if (CurrentAudioSource != null)
        {
            CurrentAudioSource.clip = null;
        }

        CurrentAudioSource = null;
    }

    public void PauseBgm()
    {
        if (CurrentAudioSource != null)
        {
            CurrentAudioSource.Pause();
        }
    }


    public void ResumeBgm()
    {
        if (CurrentAudioSource != null)
        {
            CurrentAudioSource.UnPause();
        }
    }

    /// <summary>
    /// Unpauses the current music at volume 0 and fades it up to TargetVolume over TimeToFade with
    /// no delay; a paused source resumes where it stopped.
    /// </summary>
    public void FadeResumeBgm()
    {
        if (CurrentAudioSource != null)
        {
            //もしフェードイン、アウトしているなら止める
            stopFadeOut();
            stopFadeIn();

            CurrentAudioSource.volume = 0;
            CurrentAudioSource.UnPause();

            fadeInCoroutine = fadeIn(CurrentAudioSource, TimeToFade, 0, 0f);
            StartCoroutine(fadeInCoroutine);
        }
    }

    /// <summary>
    /// Snapshots the current clip and playback time; with no current music it does nothing and
    /// keeps any earlier snapshot.
    /// </summary>
    public void SaveCurrentBgm()
    {
        if (CurrentAudioSource != null)
        {
            _tempBgmClip = CurrentAudioSource.clip;
            _tempBgmTime = CurrentAudioSource.time;
        }
    }

    /// <summary>
    /// Restarts the saved clip at its saved time on a fresh source at full TargetVolume, with no
    /// fade and without the same-clip check PlayBgm does.
    /// </summary>
    public void ResumeSavedBgm()
    {
        //保存していないならリターン
        if (_tempBgmClip == null)
        {
            return;
        }

        //もしフェードイン、アウトしているなら止める
        stopFadeOut();
        stopFadeIn();

        //いま鳴っているBGMを止める
        StopBgmImmediately();

        CurrentAudioSource = SubAudioSource;
        CurrentAudioSource.clip = _tempBgmClip;
        CurrentAudioSource.volume = TargetVolume;
        CurrentAudioSource.time = _tempBgmTime;
        CurrentAudioSource.Play();
    }

    // Fades to TargetVolume as it is at each step, so a volume change during the fade is kept.
    private IEnumerator fadeIn(AudioSource bgm, float timeToFade, float fromVolume, float delay)
    {
        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }

        // Timing starts after the delay; Time.time and WaitForSeconds both follow Time.timeScale,
        // so a fade stalls while timeScale is 0.
        var start = Time.time;
        // A source that is already playing, such as one just unpaused, is not restarted; a
        // crossfade's fresh clip starts here.
        if (!bgm.isPlaying)
        {
            bgm.Play();
        }

        while (true)
        {
            var now = Time.time - start;
            if (now > timeToFade)
            {
                bgm.volume = TargetVolume;
                fadeInCoroutine = null;
                yield break;
            }
            else
            {
                // Linear fade. With TimeToFade 2, at 0.5 s the volume is a quarter of the way from
                // fromVolume to TargetVolume.
                var rate = now / timeToFade;
                var volume = Mathf.Lerp(fromVolume, TargetVolume, rate);
                bgm.volume = volume;
                yield return null;
            }
        }
    }

    /// <summary>
    /// Linearly moves the volume from fromVolume to toVolume: from 0.8 to 0 over 1 s, it is 0.6 at
    /// 0.25 s. When time is up it stops the source and clears its clip, so the source is free again
    /// and no longer matches PlayBgm's same-clip check.
    /// </summary>
    private IEnumerator fadeOut(AudioSource bgm, float timeToFade, float fromVolume, float toVolume)
    {
        var start = Time.time;

        while (true)
        {
            var now = Time.time - start;
            if (now > timeToFade)
            {
                bgm.volume = toVolume;
                bgm.Stop();
                bgm.clip = null;

                fadeOutCoroutine = null;

                yield break;
            }
            else
            {
                var rate = now / timeToFade;
                var volume = Mathf.Lerp(fromVolume, toVolume, rate);
                bgm.volume = volume;
                yield return null;
            }
        }
    }

    private void stopFadeIn()
    {
        if (fadeInCoroutine != null)
        {
            StopCoroutine(fadeInCoroutine);
        }
        fadeInCoroutine = null;
    }

    private void stopFadeOut()
    {
        if (fadeOutCoroutine != null)
        {
            StopCoroutine(fadeOutCoroutine);
        }
        fadeOutCoroutine = null;
    }

    /// <summary>
    /// One-shots on the shared SE source overlap rather than replace each other; their volume is
    /// seVolume × volume, so config 7 and volume 0.5 give 0.35.
    /// </summary>
    public void PlaySe(string seName, float volume = 1.0f)
    {
        if (seMuteMode)
        {
            return;
        }

        if (!isExistSe(seName))
        {
            Debug.LogError(string.Format("SE名[{0}]が見つかりません。", seName));
            return;
        }

        float realVolume = seVolume * volume;

        SeAudioSource.PlayOneShot(SeAudioClipDict[seName], realVolume);
    }

    /// <summary>
    /// Stops every one-shot still sounding on the shared source, but not pitched or looping
    /// effects.
    /// </summary>
    public void StopSe()
    {
        SeAudioSource.Stop();
    }

    /// <summary>
    /// Pitch belongs to the source, so each pitched sound needs a source of its own; the first pool
    /// entry whose isPlaying is false is reused, and the pool grows when none is free.
    /// </summary>
    public void PlaySeWithPitch(string seName, float pitch, float volume = 1.0f)
    {
        if (seMuteMode)
        {
            return;
        }

        if (!isExistSe(seName))
        {
            Debug.LogError(string.Format("SE名[{0}]が見つかりません。", seName));
            return;
        }

        float realVolume = seVolume * volume;

        //PitchChange用SEのうち使われていない(再生中でない)ものを利用する
        //もしすべてが埋まっているなら新たに作成する
        AudioSource seAudioSource = null;
        foreach (var audioSource in SeAudioSourcePitchChangeList)
        {
            if (!audioSource.isPlaying)
            {
                seAudioSource = audioSource;
                break;
            }
        }
        if (seAudioSource == null)
        {
            seAudioSource = ReadyNewAudioSourceForSeWithPitch();
        }

        seAudioSource.pitch = pitch;
        seAudioSource.PlayOneShot(SeAudioClipDict[seName], realVolume);
    }

    /// <summary>
    /// Only one looping effect can sound: a new call replaces the clip on the single loop source
    /// and restarts it from 0.
    /// </summary>
    public void PlayLoopSe(string seName, float volume = 1.0f)
    {
        if (seMuteMode)
        {
            return;
        }

        if (!isExistSe(seName))
        {
            Debug.LogError(string.Format("SE名[{0}]が見つかりません。", seName));
            return;
        }

        float realVolume = seVolume * volume;

        LoopSeAudioSource.time = 0;
        LoopSeAudioSource.clip = SeAudioClipDict[seName];
        LoopSeAudioSource.volume = realVolume;
        LoopSeAudioSource.Play();
    }

    public void StopLoopSe()
    {
        LoopSeAudioSource.Stop();
    }

    /// <summary>
    /// Returns whether the clip is cached, loading path Audio/BGM/&lt;name&gt; under a Resources
    /// folder on a cache miss. A failed load is not cached, so it is retried on every call.
    /// </summary>
    private bool isExistBgm(string fileName)
    {
        if (BgmAudioClipDict.ContainsKey(fileName))
        {
            return true;
        }

        var audioClip = Resources.Load<AudioClip>("Audio/BGM/" + fileName);
        if (audioClip != null)
        {
            // Cached under the requested name, which later lookups use.
            BgmAudioClipDict.Add(fileName, audioClip);
            return true;
        }
        return false;
    }

    private bool isExistSe(string fileName)
    {
        if (SeAudioClipDict.ContainsKey(fileName))
        {
            return true;
        }

        var audioClip = Resources.Load<AudioClip>("Audio/SE/" + fileName);
        if (audioClip != null)
        {
            SeAudioClipDict.Add(fileName, audioClip);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Warms the cache ahead of playback; the result is discarded, so a missing name passes
    /// silently here.
    /// </summary>
    public void LoadBgm(string fileName)
    {
        isExistBgm(fileName);
    }

    public void LoadSe(string fileName)
    {
        isExistSe(fileName);
    }

    private void SetBgmMuteMode(bool isMute)
    {
        bgmMuteMode = isMute;
    }

    private void SetSeMuteMode(bool isMute)
    {
        seMuteMode = isMute;
    }

    /// <summary>
    /// Takes the config value in tenths: 10 gives 1.0 and 3 gives 0.3. Sounds already playing keep
    /// the volume they started with.
    /// </summary>
    public void SetSeVolume(int value)
    {
        seVolume = value / 10f;
    }

    public float GetSeVolume()
    {
        return seVolume;
    }

    /// <summary>
    /// Scales defaultVolume by tenths, so 5 gives 0.8 × 5 / 10 = 0.4, and applies it at once. A
    /// running fade-in follows the new target on its next step, while a running fade-out overwrites
    /// it from its own starting volume.
    /// </summary>
    public void SetBgmVolume(int value)
    {
        TargetVolume = defaultVolume * value / 10f;

        if (CurrentAudioSource != null)
        {
            CurrentAudioSource.volume = TargetVolume;
        }
    }

    /// <summary>
    /// Reads the saved SE and BGM config values; called from Awake.
    /// </summary>
    private void InitConfigVolume()
    {
        SetSeVolume(SaveDataAccessor.GetConfigValue(ConfigCanvas.CONFIG_TYPE.SE));
        SetBgmVolume(SaveDataAccessor.GetConfigValue(ConfigCanvas.CONFIG_TYPE.BGM));
    }

    /// <summary>
    /// Loads every clip under Audio/BGM in Resources and caches each under its asset name; the
    /// indexer replaces any entry already cached under that name.
    /// </summary>
    public void PreloadBgm()
    {
        var clips = Resources.LoadAll<AudioClip>("Audio/BGM");
        foreach (var clip in clips)
        {
            BgmAudioClipDict[clip.name] = clip;
        }
    }
}
