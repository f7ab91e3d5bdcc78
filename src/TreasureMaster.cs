/*
 * Treasure row pairing a unit_id with a coin amount.
 */
using UnityEngine;

public class TreasureMaster : MasterBase
{
    public int unit_id { get; private set; }
    public int coin { get; private set; }
}
