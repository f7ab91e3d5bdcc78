/*
 * Shows one player status icon and passes clicks on it on. SetData stores the row and the
 * ownership flag, loads the small sprite named by the row's image, and tints icons that are not
 * owned clear. The click handler added in Start raises OnClickedByMouse only after a row has been
 * set, and only for owned icons.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


public class StageSelectOwnPlayerStatusObj : MonoBehaviour
{
    private void Start()
    {
        mouseEventDetection.OnClicked += () =>
        {
            if (_selfMaster != null && _isOwn)
            {
                this.OnClickedByMouse?.Invoke(_selfMaster);
            }
        };
    }

    public void  SetData( PlayerStatusUpMaster master,  bool isOwn)
    {
        _selfMaster = master;
        _isOwn = isOwn;
        selfImage.sprite = Resources.Load<Sprite>("Sprites/PlayerStatus/Small/" + master.image);

        selfImage.color   = isOwn ? Color.white : Color.clear;
    }

    public event Action<PlayerStatusUpMaster> OnClickedByMouse;
    
    
    public Image                  selfImage;
    public MouseEventDetection    mouseEventDetection;
    
    private PlayerStatusUpMaster _selfMaster;
    private bool                 _isOwn;
}
