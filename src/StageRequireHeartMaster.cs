/*
 * Heart counts needed to open a stage, keyed by stage type and id, normal and easy.
 */
using UnityEngine;

public class StageRequireHeartMaster : MasterBase
{
    public string stage_type { get; private set; }
    public int stage_id { get; private set; }
    public int open_require_heart_count { get; private set; }
    public int open_require_heart_count_for_easy_mode { get; private set; }
}
