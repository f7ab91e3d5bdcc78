/*
 * Keeps a single persistent play-time counter in seconds across scene loads and writes it through
 * SaveDataAccessor. Counting begins only after StartPlayTimeCount seeds it with an earlier total.
 * Update then adds frame time, and the total is saved on pause, on quit, on each scene load and on
 * request. Instance creates the object on first access if none exists, and Awake destroys any
 * later duplicate.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PlayTimeTracker : MonoBehaviour
{
    private static PlayTimeTracker _instance;
    private bool _isStartCount;
    private float _playTimeInSeconds;

    public static PlayTimeTracker Instance
    {
        get
        {
            if (_instance == null)
            {
                // Created lazily on first access and kept across scene loads.
                _instance = new GameObject("PlayTimeTracker").AddComponent<PlayTimeTracker>();
                DontDestroyOnLoad(_instance.gameObject);
            }
            return _instance;
        }
    }

    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            // Any second copy destroys itself, so only the first instance counts and saves.
            Destroy(gameObject);
        }
    }

    private void OnEnable()
    {
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    private void OnDisable()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    private void Update()
    {
        if (_isStartCount)
        {
            // deltaTime is scaled time, so time-scale changes affect the total.
            _playTimeInSeconds += Time.deltaTime;
        }
    }

    public bool IsAlreadyStartCount()
    {
        return _isStartCount;
    }

    public void StartPlayTimeCount(int currentPlayTimeSec)
    {
        _isStartCount = true;
        // Replaces the current total; passing 3600 resumes counting from one hour.
        _playTimeInSeconds = currentPlayTimeSec;
    }
    
    private void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            SavePlayTime();
        }
    }

    private void OnApplicationQuit()
    {
        SavePlayTime();
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        SavePlayTime();
    }

    private void SavePlayTime()
    {
        // Nothing is saved before counting starts, so the default zero never overwrites a stored
        // total.
        if (_isStartCount)
        {
            SaveDataAccessor.SetPlayTimeSec(_playTimeInSeconds);
        }
    }
    
    public void ForceSavePlayTime()
    {
        SavePlayTime();
    }

    public float GetPlayTime()
    {
        return _playTimeInSeconds;
    }
}
