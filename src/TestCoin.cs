/*
 * Launches a UI element as a physics projectile over and over: Start records its start position
 * and makes sure it has a Rigidbody2D, and each launch fires it at a random angle until it falls
 * below -450, when it is moved back and launched again.
 */
using System;
using UnityEngine;


public class TestCoin : MonoBehaviour
{
    public RectTransform target;
    public float initialVelocity = 300f; // 初速度
    public float angle = 45f; // 角度（度）


    private Vector2 startPos;

    private Rigidbody2D rb;

    // Start is called before the first frame update
    void Start()
    {
        startPos = target.localPosition;

        rb = target.GetComponent<Rigidbody2D>();
        if (rb == null)
        {
            rb = target.gameObject.AddComponent<Rigidbody2D>();
        }

        // 物理演算を有効化
        rb.gravityScale = 5f;
        rb.drag = 0f;

        StartMove();
    }

    private void StartMove()
    {
        // The random angle of 70 to 110 degrees replaces the inspector value, so the coin flies
        // upward, tilted up to 20 degrees to either side; at exactly 90 degrees all of
        // initialVelocity is vertical.
        angle = UnityEngine.Random.Range(70f, 110f);

        // 角度をラジアンに変換
        float radian = angle * Mathf.Deg2Rad;

        // 初速度を計算
        Vector2 velocity = new Vector2(initialVelocity * Mathf.Cos(radian), initialVelocity * Mathf.Sin(radian));

        // 初速度を設定
        rb.velocity = velocity;

    }

    // Update is called once per frame
    void Update()
    {
        if (target.localPosition.y < -450)
        {
            target.localPosition = startPos;
            rb.velocity = Vector2.zero;

            StartMove();
        }
    }
}
