/*
 * One line of a story scene keyed by story_id: background, music, speaker side and name, left,
 * center and right images, body text and a label.
 */
using UnityEngine;

public class StoryMaster : MasterBase
{
    public int story_id { get; private set; }
    public string bg { get; private set; }
    public string bgm { get; private set; }
    public string speaker_side { get; private set; }
    public string center_image { get; private set; }
    public string left_image { get; private set; }
    public string right_image { get; private set; }
    public string speaker_name { get; private set; }
    public string body { get; private set; }
    public string label { get; private set; }
}
