/*
 * Routes talk-mode queries to the active talk manager, either InnerWorldTalkManager or
 * TalkManager, and supplies the cutin font materials for hidden-word text. Which manager is used
 * is fixed once in Awake. Awake reads the static special-battle flag, so that flag must be set
 * before this component's Awake runs. A special battle counts as not inner world, so TalkManager
 * serves it even inside the inner system world.
 */
using System.Collections.Generic;
using UnityEngine;

public class TalkModeCommonManager : MonoBehaviour
{
    /// <summary>
    /// This flag is static, so it stays set across instances. When true, it turns off inner-world
    /// routing and makes Start show the glitch object. TalkPauseCanvas also reads it.
    /// </summary>
    public static bool _isInnerWorldSpecialTalkBattle;
    private static TalkModeCommonManager _instance;

    public Material cutinDefaultFontMaterial;

    public GameObject innerWorldSpecialBattleGlitchObj;
    public static TalkModeCommonManager Instance
    {
        get
        {
            if (_instance == null)
            {
                // The instance is found in the scene on first access. Awake also claims the slot
                // if it is still empty.
                _instance = FindObjectOfType<TalkModeCommonManager>();
            }

            return _instance;
        }
    }

    public List<Material> cutinMosaicFontMaterials = new List<Material>();

    private int _mosaicLevel;

    private bool _isInnerWorld;

    // Use this for initialization
    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }

        _isInnerWorld = SaveDataAccessor.IsInnerSystemWorld() && !_isInnerWorldSpecialTalkBattle;
        // This config value is later used directly as an index into cutinMosaicFontMaterials.
        _mosaicLevel = SaveDataAccessor.GetConfigValue(ConfigCanvas.CONFIG_TYPE.WORD_MOSAIC);
    }

    private void Start()
    {
        if (_isInnerWorldSpecialTalkBattle)
        {
            if (innerWorldSpecialBattleGlitchObj != null)
            {
                innerWorldSpecialBattleGlitchObj.SetActive(true);
            }
        }
    }

    public bool IsInnerWorldNow()
    {
        return _isInnerWorld;
    }

    public bool IsManagerPauseState()
    {
        if (_isInnerWorld)
        {
            return InnerWorldTalkManager.Instance.GetState() == InnerWorldTalkManager.STATE.PAUSE;
        }
        else
        {
            return TalkManager.Instance.GetState() == TalkManager.STATE.PAUSE;
        }
    }

    public bool IsManagerDamageHitAvailable()
    {
        if (_isInnerWorld)
        {
            return InnerWorldTalkManager.Instance.IsDamageHitAvailable();
        }
        else
        {
            return TalkManager.Instance.IsDamageHitAvailable();
        }
    }

    public float GetTimeDeltaTimeWithSkipMode()
    {
        if (_isInnerWorld)
        {
            return InnerWorldTalkManager.Instance.GetTimeDeltaTimeWithSkipMode();
        }
        else
        {
            return TalkManager.Instance.GetTimeDeltaTimeWithSkipMode();
        }
    }

    public float GetTimeDeltaTimeForSlowMode()
    {
        if (_isInnerWorld)
        {
            //インナーワールドの内部ではアビリティを使わない
            return InnerWorldTalkManager.Instance.GetTimeDeltaTimeWithSkipMode();
        }
        else
        {
            return TalkManager.Instance.GetTimeDeltaForSlowMode();
        }
    }


    public Material GetCutinDefaultMaterial()
    {
        return cutinDefaultFontMaterial;
    }

    public Material GetCutinMosaicMaterial()
    {
        // There is no range check: a config value of 2 needs at least three entries in the list.
        return cutinMosaicFontMaterials[_mosaicLevel];
    }
}
