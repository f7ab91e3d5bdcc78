/*
 * Status-up row keyed by unit_id: price, title and description keys, image, recommend flag, list
 * display order.
 */
using UnityEngine;

public class PlayerStatusUpMaster : MasterBase
{
    public int unit_id { get; private set; }
    public string status_type { get; private set; }
    public int price { get; private set; }
    public string title_key { get; private set; }
    public string desc_key { get; private set; }
    public string image { get; private set; }
    public bool is_recommend { get; private set; }
    public int list_disp_order { get; private set; }
}
