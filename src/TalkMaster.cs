/*
 * One talk step of a stage, keyed by stage_id. It holds scene images and music, the speaker side,
 * body text and a target word list, and text size and alpha. It sets the movement from one
 * position to another over a duration and delay, with angle, shake and rotation. It also holds
 * camera zoom with move and rotate types, key lock settings, a damage object label, a special
 * prefab with a pattern index, and a mosaic check flag.
 */
using UnityEngine;

public class TalkMaster : MasterBase
{
    public int stage_id { get; private set; }
    public string bg { get; private set; }
    public string bgm { get; private set; }
    public string speaker_side { get; private set; }
    public string left_image { get; private set; }
    public string right_image { get; private set; }
    public string center_image { get; private set; }
    /// <summary>
    /// body and target_word_list are the only properties here with public setters, so other code
    /// can rewrite them after loading.
    /// </summary>
    public string body { get; set; }
    public string target_word_list { get; set; }
    public int text_size { get; private set; }
    public float pos_from_x { get; private set; }
    public float pos_from_y { get; private set; }
    public float pos_to_x { get; private set; }
    public float pos_to_y { get; private set; }
    public float duration { get; private set; }
    public float angle { get; private set; }
    public float shake_strengs { get; private set; }
    public float rotate_speed { get; private set; }
    public int camera_zoom { get; private set; }
    public string camera_move_type { get; private set; }
    public string camera_rotate_type { get; private set; }
    public float delay { get; private set; }
    public bool is_sub_text { get; private set; }
    public bool is_key_lock { get; private set; }
    public string key_lock_move_type { get; private set; }
    public float text_alpha { get; private set; }
    public string damage_obj_label { get; private set; }
    public string sp_prefab { get; private set; }
    public int sp_prefab_pattern_index { get; private set; }
    public bool is_check_body_mosaic { get; private set; }
}
