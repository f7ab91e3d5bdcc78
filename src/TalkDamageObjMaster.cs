/*
 * Labelled damage object setting: prefab name, shot type and argument, shot count, interval, speed
 * and shot origin x and y.
 */
using UnityEngine;

public class TalkDamageObjMaster : MasterBase
{
    public string label { get; private set; }
    public string prefab { get; private set; }
    public string shot_type { get; private set; }
    public string shot_type_arg { get; private set; }
    public int shot_num { get; private set; }
    public float interval { get; private set; }
    public float speed { get; private set; }
    public float shot_pos_x { get; private set; }
    public float shot_pos_y { get; private set; }
}
