/*
 * Runs once before the first scene loads. A temporary object sets the global culture and writes
 * default BGM, SE and difficulty values on first launch. It then prepares the word list, spawns a
 * persistent resource object, destroys itself and sets IsInitialized.
 */
using System.Globalization;
using UnityEngine;

public class StartupInitializer : MonoBehaviour {
    public static bool IsInitialized { get; private set; }

    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    static void Initialize() {
        // The component's Awake runs as soon as the GameObject is created with it attached.
        new GameObject("StartupInitializer", typeof(StartupInitializer));
    }

    private void Awake() {
        // A fixed culture keeps number and date formatting and parsing the same on every system
        // locale.
        CultureInfo.CurrentCulture = new CultureInfo("en-us");

        if(!SaveDataAccessor.GetConfigInitFlag()) {
            SaveDataAccessor.SetConfigValue(ConfigCanvas.CONFIG_TYPE.BGM, 5);
            SaveDataAccessor.SetConfigValue(ConfigCanvas.CONFIG_TYPE.SE, 5);
            SaveDataAccessor.SetConfigValue(ConfigCanvas.CONFIG_TYPE.DIFFICULTY, 1);

            SaveDataAccessor.SetConfigInitFlag(true);
        }

        // 初回にリストを初期化
        TalkTempMosaicWordList.Initialize();

        DontDestroyOnLoad( Instantiate(Resources.Load<GameObject>("Prefab/common/CommonResourceGetter")) );
        Destroy(gameObject);
        IsInitialized = true;
    }
}
