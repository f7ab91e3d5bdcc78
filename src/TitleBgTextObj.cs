/*
 * Moves one background word in a straight line toward the camera and fades it out at the end.
 * Update moves the object every frame by moveDirection, which stays zero until SetText or
 * SetTextSpecial sets it. SetText words are removed by a timer, a bounds check or a depth check.
 * SetTextSpecial words are removed once they come within 5 units of the given camera along z.
 * StartDestroy is the only path to Destroy, and isStartDestroy makes sure its fade starts once.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class TitleBgTextObj : MonoBehaviour
{
    public TMP_Text text;

    public MeshRenderer meshRenderer;

    Vector3 moveDirection; // 移動方向

    private Vector3 moveAxis;

    private float speed = 1;

    private bool hasPassedCamera = false; // カメラの範囲内に入ったかを判断するフラグ

    private bool isStartDestroy;

    private float timer;

    private bool _isCameraDestroy;

    private Transform _mainCameraTransform;

    /// <summary>
    /// Starts the word at the fixed point (-1.28, 1.05, 0) and aims it at z = -9, so moveDirection
    /// is (0, 0, -1) and x and y never change. The text is made transparent at once, then fades
    /// over 2 seconds to a random alpha between 128/255 and 192/255, about 0.50 to 0.75.
    /// </summary>
    public void SetText(string word)
    {
        text.DOFade(0f, 0f);
        text.text = word;

        speed = 1;

        Vector3 rotateVec = new Vector3(15f, 5f, 0f);
        this.transform.Rotate(rotateVec, Space.World);

        // 最後はカメラの横幅を通るように移動直線を動かす
        Vector3 startPosition = GetRandomPositionInsideCamera();
        this.transform.position = startPosition;

        Vector3 endPosition = new Vector3(startPosition.x, startPosition.y, -9f);
        moveDirection = (endPosition - this.transform.position).normalized;

        float randomRate = Random.Range(128f, 192f) / 255f;
        text.DOFade(randomRate, 2f);
    }



    /// <summary>
    /// Places the word at depth zPos, either at the origin or 0.7 units right, up, left or down by
    /// index % 4, then moves it along -z at speed 0.3 while it fades to full opacity. For example,
    /// index 6 gives 6 % 4 = 2 and the start (-0.7, 0, zPos). A negative index gives a negative
    /// remainder, matches no case and leaves the word at the origin.
    /// </summary>
    public void SetTextSpecial(
        string word, 
        float zPos,
        bool isCenter,
        int index,
        Transform mainCameraTransform
    )
    {
        _isCameraDestroy = true;
        _mainCameraTransform = mainCameraTransform;

        text.DOFade(0f, 0f);
        text.text = word;

        speed = 0.3f;

        // とりあえず
        Vector3 rotateVec = new Vector3(
            Random.Range(-20f, 20f) + Random.Range(0, 0) * 180f,
            Random.Range(-20f, 20f) + Random.Range(0, 0) * 180f,
            Random.Range(-20f, 20f)
        );
        this.transform.Rotate(rotateVec, Space.World);

        Vector2 startPosition = Vector2.zero;

        if (isCenter)
        {
            startPosition = Vector2.zero;
        }
        else
        {
            float dist = 0.7f;

            switch (index % 4)
            {
                case 0: startPosition += new Vector2(dist, 0); break;

                case 1: startPosition += new Vector2(0, dist); break;

                case 2: startPosition += new Vector2(-dist, 0); break;

                case 3: startPosition += new Vector2(0, -dist); break;
            }
        }


        this.transform.position = new Vector3(startPosition.x, startPosition.y, zPos);

        Vector3 endPosition = new Vector3(startPosition.x, startPosition.y, -9f + zPos);
        moveDirection = (endPosition - this.transform.position).normalized;

        text.DOFade(1f, 2f);
    }

    /// <summary>
    /// 特定のレイヤー⇒表示順の場所に移動させる
    /// </summary>
    /// <param name="order"></param>
    public void ChangeSortingLayer(string layer, int order)
    {
        meshRenderer.sortingLayerName = layer;
        meshRenderer.sortingOrder = order;
    }

    private Vector3 GetRandomPositionInsideCamera()
    {
        float randomX = -1.28f;
        float randomY = 1.05f; 
        float randomZ = 0;

        return new Vector3(randomX, randomY, randomZ);
    }


    // Update is called once per frame
    void Update()
    {
        transform.position += moveDirection * speed * Time.deltaTime;

        // Camera mode: the fade-out begins once the word is within 5 units of the camera along z.
        // The move line runs first each frame, so the word keeps moving during the 1-second fade.
        if (_isCameraDestroy &&
            !isStartDestroy &&
            Mathf.Abs(_mainCameraTransform.position.z - transform.position.z) < 5f ) 
        {
            StartDestroy();
            return;
        }

        if (!_isCameraDestroy && !isStartDestroy)
        {
            // 上記の移動でカメラから外れないバグが起こることがある
            // とりあえず時間経過で消える対策
            timer += Time.deltaTime;
            if (timer > 60f)
            {
                StartDestroy();
                return;
            }

            Vector2 position2d = new Vector2(transform.position.x, transform.position.y);

            // A word that starts outside the bounds must first enter them before leaving counts as
            // an exit. A SetText word starts inside, so the flag is set on its first frame.
            if (!hasPassedCamera && IsWithinCameraBounds(position2d)) // カメラの範囲内に入ったら
            {
                hasPassedCamera = true; // フラグを立てる
            }
            else if (hasPassedCamera && !IsWithinCameraBounds(position2d)) // 一度範囲内に入り、再び範囲外に出たら
            {
                StartDestroy();
                return;
            }

            // With SetText's direction and speed 1, a word starting at z = 0 passes z = -8 after
            // about 8 seconds, which ends it well before the 60-second timer.
            if (transform.position.z < -8) // カメラの範囲内に入らないで行けた場合の救済処置
            {
                StartDestroy();
                return;
            }
        }
    }

    public void ForceDestroy()
    {
        if (!isStartDestroy)
        {
            StartDestroy();
        }
    }

    /// <summary>
    /// isStartDestroy is set before the 1-second fade so that later Update frames and ForceDestroy
    /// cannot start a second fade. The GameObject is destroyed when the fade completes.
    /// </summary>
    private void StartDestroy()
    {
        isStartDestroy = true;

        text.DOFade(0f, 1.0f).OnComplete(() =>
        {
            Destroy(this.gameObject);
        });
    }

    private Vector2 GetRandomPositionOutsideCamera()
    {
        // X軸ランダム
        float randomX = Random.Range(-12f, 12f);
        float randomY;

        // X軸を使って、Y座標をランダムに変化させる
        if (randomX >= -8f && randomX <= 8f)
        {
            // 50%で、上下の範囲から出すようにする
            if (Random.value > 0.5f)
            {
                randomY = Random.Range(-12f, -4.5f);
            }
            else
            {
                randomY = Random.Range(4.5f, 12f);
            }
        }
        else
        {
            randomY = Random.Range(-12f, 12f);
        }

        return new Vector2(randomX, randomY);
    }

    // カメラの表示範囲内かどうかを判定するメソッド
    private bool IsWithinCameraBounds(Vector2 position)
    {
        return position.x >= -8f && position.x <= 8f &&
               position.y >= -4.5f && position.y <= 4.5f;
    }
}
