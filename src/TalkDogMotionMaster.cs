/*
 * Candidate motion: trigger, y rotation, x offset, move speed, an optional speaker-side condition
 * and a selection weight.
 */
using UnityEngine;

public class TalkDogMotionMaster : MasterBase
{
    public string trigger { get; private set; }
    public float rotation_y { get; private set; }
    public float offset_x { get; private set; }
    public float move_speed { get; private set; }
    public string speaker_side_condition { get; private set; }
    public int weight { get; private set; }
}
