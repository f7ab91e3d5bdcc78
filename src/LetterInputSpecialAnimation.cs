/*
 * Plays scripted scare sequences on a dialog: text revealed character by character in random
 * order, sound effects, text flickering between two strings, and resizing or zooming the dialog,
 * ending in a caller-supplied callback. Start stores the authored text of both Text components and
 * blanks them, so the sequences rebuild the text from the stored strings; Start has to run before
 * any Play method. Each step is chained through InstantTimer waits and completion callbacks, so
 * the order is fixed and each step starts only after the previous one ends. PlayAnimation also
 * ramps a post-processing Volume's weight. PlayAnimationForEnding1 and
 * PlaySmileAnimationForEnding1 split a shorter sequence into two calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

public class LetterInputSpecialAnimation : MonoBehaviour
{
    public Image bgImage;
    public RectTransform dialogRect;

    public Text bodyText1;
    public Text bodyText2;
    private string bodyText1String = "";
    [TextArea] public string bodyText1SmileString = "";
    private string bodyText2String = "";
    [TextArea] public string bodyText2MoveString = "";

    private void Start()
    {
        // The scene's text is the real message; it is kept here and cleared so nothing shows
        // before the reveal.
        bodyText1String = bodyText1.text;
        bodyText1.text = "";
        bodyText1.gameObject.SetActive(false);
        
        bodyText2String = bodyText2.text;
        bodyText2.text = "";
        bodyText2.gameObject.SetActive(false);
        
        bgImage.gameObject.SetActive(false);
    }
    
    public void PlayAnimation(Volume glitchVolume, Action callback)
    {
        // BGMをとめる
        AudioManager.Instance.StopBgmImmediately();
        bgImage.gameObject.SetActive(true);
        
        InstantTimer.Instance.Wait(2.0f, () =>
        {
            // テキストを表示する
            bodyText1.gameObject.SetActive(true);
            // Everything after this waits for the reveal's callback, which fires once all
            // characters show or the early cutoff in DispTextRandomly is reached.
            StartCoroutine(DispTextRandomly(bodyText1String, bodyText1, () =>
            {
                // ガラスが割れる音
                AudioManager.Instance.PlaySe("shock2");
                
                InstantTimer.Instance.Wait(2.0f, () =>
                {
                    // 「笑う」音
                    AudioManager.Instance.PlaySe("laugh");
                    
                    // Flickers between the plain and smile text 10 times at 0.05s per half step,
                    // about 1s in total, ending on the smile text.
                    SwapText(bodyText1, bodyText1String, bodyText1SmileString, 0.05f, 10, () =>
                    {
                        InstantTimer.Instance.Wait(2.0f, () =>
                        {
                            bodyText1.gameObject.SetActive(false);
                            
                            InstantTimer.Instance.Wait(1.0f, () =>
                            {
                                // BGM切り替える
                                AudioManager.Instance.PlaySe("violinhorror");

                                // 文字を大きくして赤くする
                                bodyText2.gameObject.SetActive(true);
                                bodyText2.text = bodyText2String;
                                bodyText2.color = Color.red;
                                // The dialog's size delta grows to 1000 by 850 over 0.1s.
                                var goalSize = new Vector2(1000.0f, 850.0f);
                                dialogRect.DOSizeDelta(goalSize, 0.1f).SetEase(Ease.OutQuad);

                                InstantTimer.Instance.Wait(1.0f, () =>
                                {
                                    // Five swaps at 0.1s per half step take about 1s, and the
                                    // named sound plays on every text change, so ten times.
                                    SwapText(bodyText2, bodyText2String, bodyText2MoveString, 0.1f, 5, "dialog_face_disp", () =>
                                    {
                                        InstantTimer.Instance.Wait(0.5f, () =>
                                        {
                                            // ウィンドウぐらっとなるSE
                                            AudioManager.Instance.PlaySe("noroi");
                                            
                                            // こっち向いてくる演出
                                            dialogRect.DOScale(4.0f, 1.000f).SetEase(Ease.OutCubic);
                                            // SetRelative makes this a move of 400 units up from
                                            // the current local Y, not a move to Y 400.
                                            dialogRect.DOLocalMoveY(400.0f, 1.000f).SetRelative(true);

                                            // 白くする + ボリュームも
                                            DOVirtual.Float(0.0f, 1.0f, 1.0f, (value) =>
                                            {
                                                // The weight goes from 0 to 1 over the same 1s as
                                                // the zoom, so the volume's effect rises along with
                                                // it.
                                                glitchVolume.weight = value;
                                            });
                                        
                                            InstantTimer.Instance.Wait(0.5f, () =>
                                            {
                                                // 次の演出に移行
                                                ImageScaleCover.Show("penki", ImageScaleCover.FADE_TYPE.FADE_OUT, 0.5f, ()=>
                                                {
                                                    // Waits 3s after the cover's fade completes before
                                                    // handing control back to the caller.
                                                    InstantTimer.Instance.Wait(3.0f, () =>
                                                    {
                                                        callback();
                                                    });
                                                });   
                                            });
                                        });
                                    });
                                });
                            });
                        });
                    });
                });
            }));
        });
    }

    public void PlayAnimationForEnding1(Action callback)
    {
        // BGMをとめる
        AudioManager.Instance.StopBgmImmediately();
        bgImage.gameObject.SetActive(true);
        
        InstantTimer.Instance.Wait(2.0f, () =>
        {
            // テキストを表示する
            bodyText1.gameObject.SetActive(true);
            StartCoroutine(DispTextRandomly(bodyText1String, bodyText1, () =>
            {
                // ガラスが割れる音
                AudioManager.Instance.PlaySe("break");
                
                InstantTimer.Instance.Wait(2.5f, () =>
                {
                    // ウィンドウをちっちゃくして移動する
                    var duration = 0.5f;
                    // The fade, scale and move all run for 0.5s together; only the move's
                    // completion continues the chain.
                    bgImage.DOFade(0.0f, duration);
                    dialogRect.DOScale(0.9f, duration).SetEase(Ease.OutQuad);
                    dialogRect.DOLocalMoveY(147.0f, duration).SetEase(Ease.OutQuad).OnComplete(() =>
                    {
                        InstantTimer.Instance.Wait(1.0f, () =>
                        {
                            callback();
                        });
                    });
                });
            }));
            
        });
    }

    public void PlaySmileAnimationForEnding1(Action callback)
    {
        // 「笑う」音
        AudioManager.Instance.PlaySe("laugh");
                    
        // The caller's callback runs after the last swap, which leaves the smile text showing.
        SwapText(bodyText1, bodyText1String, bodyText1SmileString, 0.05f, 10, callback);
    }
    
    // 一行ずつ表示していく
    private void DispTextLine(List<string> lines, Text targetText, float interval, Action callback)
    {
        // Each recursive call takes the first line off the list passed in, which empties the
        // caller's list. It appends that line after a newline and schedules the next line after
        // interval. An empty list ends the chain with the callback.
        if (lines.Count <= 0)
        {
            callback?.Invoke();
            return;
        }

        var lineText = lines[0];
        lines.RemoveAt(0);

        targetText.text += "\n" + lineText;

        InstantTimer.Instance.Wait(interval, () =>
        {
            DispTextLine(lines, targetText, interval, callback);
        });
    }

    private IEnumerator DispTextRandomly(string body, Text targetText, Action callback)
    {
        // ランダム表示用のタイマー
        var timer = 1f;
        // Each pass reveals this many characters, then waits timer seconds; timer shrinks by 0.1s
        // per pass, and the count rises to 3 and then 5 as fewer characters stay hidden.
        var numOfCharsToUpdate = 1; // 最初は1文字ずつ変える
            
        // 空白の場合や改行の場合は表示の対象外にする
        var stringBuilder = new StringBuilder(body.Length);
        // Indices of characters still hidden; spaces and newlines are copied as they are from the
        // start, so the line layout stays fixed.
        var targetIndices = new List<int>();
        for (int i = 0; i < body.Length; i++)
        {
            if (body[i] == ' ' || body[i] == '\n')
            {
                stringBuilder.Append(body[i]);
            }
            else
            {
                stringBuilder.Append(' ');
                targetIndices.Add(i);
            }
        }
        // Shows the blank layout, with every visible character replaced by a space.
        targetText.text = stringBuilder.ToString();
                    
        // ランダム表示用の一定のスパンを待つ
        var seTimer = float.MaxValue;
        // seTimer starts at MaxValue so the sound plays on the first pass; after that it plays at
        // most once per 0.1s of measured waiting.
        while (targetIndices.Count > 0)
        {
            if (seTimer >= 0.1f)
            {
                seTimer = 0.0f;
                AudioManager.Instance.PlaySe("dialog_face_disp");
            }

            for (int i = 0; i < numOfCharsToUpdate; i++)
            {
                if (targetIndices.Count <= 0)
                {
                    break;
                }

                // A random remaining index is revealed and removed, so no character is revealed
                // twice.
                var pickIndex = UnityEngine.Random.Range(0, targetIndices.Count);
                var updateIndex = targetIndices[pickIndex];
                stringBuilder[updateIndex] = body[updateIndex];
                targetIndices.RemoveAt(pickIndex);
            }

            targetText.text = stringBuilder.ToString();

            var startTime = Time.timeSinceLevelLoad;

            yield return new WaitForSeconds(timer);
            timer -= 0.1f;
            // Once timer drops to zero or below it is pinned to MinValue, so later waits last only
            // until the next frame.
            if (timer <= 0)
            {
                timer = float.MinValue;
            }

            // Thresholds compare the hidden count with the full body length, spaces and newlines
            // included. For a 30-character body: fewer than 20 hidden gives 3 per pass, fewer than
            // 15 gives 5, and fewer than 12 ends the loop.
            if (targetIndices.Count < body.Length / 1.5f)
            {
                numOfCharsToUpdate = 3;
            }
            if (targetIndices.Count < body.Length / 2.0f)
            {
                numOfCharsToUpdate = 5;
            }
            if (targetIndices.Count < body.Length / 2.5f)
            {
                // The reveal ends early: the rest of the text appears at once and turns red.
                targetText.text = body;
                targetText.color = Color.red;
                break;
            }

            // Adds the time actually waited, measured in scene time since load.
            seTimer += Time.timeSinceLevelLoad - startTime;
        }
        callback?.Invoke();
    }
    
    // 文字列をスワップしていく
    private void SwapText(Text targetText, string beforeText, string afterText, float interval, int swapCount, Action callback)
    {
        SwapText(targetText, beforeText, afterText, interval, swapCount, "", callback);
    }
    private void SwapText(Text targetText, string beforeText, string afterText, float interval, int swapCount, string seName, Action callback)
    {
        // Counts swaps down recursively; zero or less runs the callback at once, leaving whatever
        // text was last set.
        if (swapCount <= 0)
        {
            callback();
            return;
        }

        // An empty name means no sound is played.
        if (seName != "")
        {
            AudioManager.Instance.PlaySe(seName);
        }

        targetText.text = beforeText;

        InstantTimer.Instance.Wait(interval, () =>
        {
            if (seName != "")
            {
                AudioManager.Instance.PlaySe(seName);
            }
            
            targetText.text = afterText;
            InstantTimer.Instance.Wait(interval, () =>
            {
                // The decrement happens before passing, so each recursion has one fewer swap left.
                SwapText(targetText, beforeText, afterText, interval, --swapCount, seName, callback);
            });
        });
    }
}
