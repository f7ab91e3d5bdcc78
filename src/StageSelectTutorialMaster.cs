/*
 * Tutorial row: tutorial id, body key and a status-type condition.
 */
using UnityEngine;

public class StageSelectTutorialMaster : MasterBase
{
    public int tutorial_id { get; private set; }
    public string body_key { get; private set; }
    public string sp_condition_status_type { get; private set; }
}
