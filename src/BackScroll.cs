/*
 * Scrolls the shared material's main texture every frame, wrapping each axis offset into 0 to 1
 * from elapsed time times that axis's speed.
 */
using UnityEngine;

public class BackScroll : MonoBehaviour
{
    public float x_speed;
    public float y_speed;
    Renderer rend;

    void Start()
    {
        rend = GetComponent<Renderer>();
    }

    void Update()
    {
        float x = Mathf.Repeat(Time.time * x_speed, 1);
        float y = Mathf.Repeat(Time.time * y_speed, 1);
        Vector2 xyoffset = new Vector2(x, y);
        rend.sharedMaterial.SetTextureOffset("_MainTex", xyoffset);
    }

}
