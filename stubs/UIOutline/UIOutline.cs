// Stand-in for the UIOutline effect component: a data holder.
public class UIOutline : UnityEngine.UI.MaskableGraphic
{
    public UnityEngine.Color OutlineColor = UnityEngine.Color.white;
    public float OutlineWidth = 1f;
}
