/*
 * Turns a status-up master row into its title and description text, and applies that upgrade to
 * save data. Both methods parse the row's status_type string into STATUS_TYPE, and fall back to
 * NONE when parsing fails, where the exception is only printed. ExecPlayerStatusUp raises the
 * stored level. For the three coin sizes it also sets a force-drop flag, which TalkCoinObjManager
 * reads at Start and clears when that size next rolls.
 */
using System;


public class PlayerStatusManager
{
    public static (string,string) GetStatusUpText(PlayerStatusUpMaster master)
    {
        STATUS_TYPE statusType = STATUS_TYPE.NONE;
        try
        {
            // Enum.Parse is case-sensitive here; an unknown or null name throws and leaves
            // statusType as NONE.
            statusType = (STATUS_TYPE)Enum.Parse(typeof(STATUS_TYPE), master.status_type);
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
        }

        string titleText = StringMasterManager.Instance.Get(master.title_key);
        // The description gets the level currently stored, so calling this before
        // ExecPlayerStatusUp gives the level before the upgrade.
        string descText = StringMasterManager.Instance.Get(master.desc_key, SaveDataAccessor.GetStatusLv(statusType));

        return (titleText, descText);
    }

    public static void ExecPlayerStatusUp(PlayerStatusUpMaster master)
    {
        STATUS_TYPE statusType = STATUS_TYPE.NONE;
        try
        {
            statusType = (STATUS_TYPE)Enum.Parse(typeof(STATUS_TYPE), master.status_type);
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
        }

        //ステータスにレベル追加
        SaveDataAccessor.AddStatusLv(statusType);

        //コインドロップだった場合強制ドロップフラグON
        if (statusType == STATUS_TYPE.COIN_S || statusType == STATUS_TYPE.COIN_M || statusType == STATUS_TYPE.COIN_L)
        {
            SaveDataAccessor.SetCoinForceDropFlag(statusType, true);
        }
    }

    public enum STATUS_TYPE
    {
        NONE ,
        ARROW_SPEED,
        HEAD_SHOT,
        FAST_FORWARD,
        SLOW,
        SLOW_ADD_TIME,
        SLOW_REVIVE_FAST,
        MISS_SHOT,
        KEY_LOCK,
        DAMAGE,
        COIN_S,
        COIN_M,
        COIN_L
    }
}
