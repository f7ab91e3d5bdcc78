/*
 * Stage row keyed by stage_id with three heart required scores and a displayed maximum score.
 */
using UnityEngine;

public class TalkStageMaster : MasterBase
{
    public int stage_id { get; private set; }
    public int heart_require_score_1 { get; private set; }
    public int heart_require_score_2 { get; private set; }
    public int heart_require_score_3 { get; private set; }
    public int disp_max_score { get; private set; }
}
