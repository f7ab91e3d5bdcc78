using UnityEngine;

/// <summary>
/// One chapter. start_unit and end_unit name a stage unit as TYPE_id, e.g. STORY_1.
/// </summary>
public class ChapterMaster : MasterBase
{
    public int chapter { get; private set; }
    public string chapter_pre_title_string_key { get; private set; }
    public string chapter_title_string_key { get; private set; }
    public string stage_select_bg { get; private set; }
    public string stage_select_bgm { get; private set; }
    public string start_unit { get; private set; }
    public string end_unit { get; private set; }
}
