// Stand-in for the UIOutline effect component: a graphic whose colour can be faded.
public class UIOutline : UnityEngine.UI.MaskableGraphic
{
}
