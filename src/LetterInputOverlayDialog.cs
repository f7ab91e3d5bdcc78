/*
 * Shows a modal message over a fading background, either with a single confirm or with a
 * two-button choice, and reports the result through a stored callback. The show methods set the
 * body text and fade the background in. Only when the fade completes do they switch the mode, so
 * Update starts reading input. Hiding first drops the mode to NONE, fades out and then runs the
 * callback. In two-button mode, left and right keys toggle the selection between indices 0 and 1,
 * and DialogButton hover and click events move or confirm that same index.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class LetterInputOverlayDialog : MonoBehaviour
{
	/// <summary>
	/// Selects which input Update handles; NONE ignores all input, including during fades.
	/// </summary>
	private enum MODE
	{
		NONE,
		SINGLE_BUTTON_SELECT,
		MULTI_BUTTON_SELECT
	}
	
	public Image bgImage;
	public RectTransform bgRect;
	public Text bodyText;
	public List<Image> buttonCoverImageList = new List<Image>();
	public List<Text> buttonTextList = new List<Text>();

	public List<DialogButton> dialogButtons = new List<DialogButton>();

	private Action _simpleDialogCallback;
	private Action<bool> _yesNoDialogCallback;
	private MODE _mode;
	/// <summary>
	/// -1 means no button is highlighted; in that state the first decide press only highlights
	/// index 0 instead of confirming.
	/// </summary>
	private int _selectedButtonIndex = -1;
	public GameObject cursorObj;
	public GameObject buttonParent;
	
	/// <summary>
	/// Alpha authored in the scene, captured in Start so ShowBg can fade back to it after Start
	/// makes the image transparent.
	/// </summary>
	private float _bgGoalAlpha = 1.0f;
	
	// Start is called before the first frame update
	void Start()
	{
		_bgGoalAlpha = bgImage.color.a;
		// A zero-duration fade sets alpha to 0 at once, so the first ShowBg fades up from fully
		// transparent.
		bgImage.DOFade(0.0f, 0.0f);
		bgImage.gameObject.SetActive(false);

		foreach (var b in dialogButtons)
		{
			b.OnSelectedByMouse += OnButtonSelectedByMouse;
			b.OnClickedByMouse += OnButtonClickedByMouse;
		}
	}

	// Update is called once per frame
	void Update()
	{
		switch (_mode)
		{
			case MODE.NONE:
				break;
			case MODE.SINGLE_BUTTON_SELECT:
				// Single-button mode accepts either the decide key or a left click to close.
				if (InputWrapper.Instance.GetDecideKeyDownOrMouseLeftClick())
				{
					AudioManager.Instance.PlaySe("decide42", 1.0f);

					HideBg(() =>
					{
						_simpleDialogCallback?.Invoke();
					});
				}
				break;
			case MODE.MULTI_BUTTON_SELECT:
				if (InputWrapper.Instance.GetKeyDown(InputWrapper.KEY_TYPE.DECIDE))
				{
					// Only 0 or 1 count as a real choice; from -1 a press just highlights index 0.
					if (_selectedButtonIndex >= 0 && _selectedButtonIndex <= 1)
					{
						ExecMultiButtonDecide();
						// HideBg has already set the mode to NONE, so returning here skips the
						// left/right checks for this frame.
						return;
					}
					else
					{
						AudioManager.Instance.PlaySe("cursor8", 1.0f);
						_selectedButtonIndex = 0; // 最初は強制的にO
						UpdateSelectedCoverObj();
					}
				}

				// Left and right both only toggle between the two buttons; from -1, left gives 0
				// and right gives 1.
				if (InputWrapper.Instance.GetKeyDown(InputWrapper.KEY_TYPE.LEFT))
				{
					AudioManager.Instance.PlaySe("cursor8", 1.0f);
					// とりあえず左右でトグルにしておく
					if (_selectedButtonIndex == 0)
					{
						_selectedButtonIndex = 1;
					}
					else
					{
						_selectedButtonIndex = 0;
					}
						
					UpdateSelectedCoverObj();
				}

				if (InputWrapper.Instance.GetKeyDown(InputWrapper.KEY_TYPE.RIGHT))
				{
					AudioManager.Instance.PlaySe("cursor8", 1.0f);
					// とりあえず左右でトグルにしておく
					if (_selectedButtonIndex == 1)
					{
						_selectedButtonIndex = 0;
					}
					else
					{
						_selectedButtonIndex = 1;
					}
					UpdateSelectedCoverObj();
				}

				break;
		}
	}

	private void ShowBg(Action callback)
	{
		bgImage.gameObject.SetActive(true);
		// The mode is set only in this completion callback, so input is ignored until the
		// background is fully faded in.
		bgImage.DOFade(_bgGoalAlpha, 0.1f).OnComplete(() =>
		{
			callback();
		});
	}
		
	private void HideBg(Action callback)
	{
		// Mode drops to NONE before the 0.1s fade-out, so no further input is read while it runs.
		_mode = MODE.NONE;
		bgImage.DOFade(0.0f, 0.1f).OnComplete(() =>
		{
			bgImage.gameObject.SetActive(false);
			callback();
		});
	}

	public void ShowSimpleDialog(string body, Action onButtonClicked)
	{
		_mode = MODE.NONE;
		_simpleDialogCallback = onButtonClicked;
		
		bodyText.text = body;
		
		cursorObj.SetActive(true);
		buttonParent.SetActive(false);

		ShowBg(() =>
		{
			_mode = MODE.SINGLE_BUTTON_SELECT;
		});
	}
	
	public void ShowYesNoDialog(string body, Action<bool> onButtonClicked)
	{
		_mode = MODE.NONE;
		_yesNoDialogCallback = onButtonClicked;
		
		bodyText.text = body;

		buttonParent.SetActive(true);

		// Clears any earlier highlight so the dialog opens with no button chosen.
		_selectedButtonIndex = -1;
		UpdateSelectedCoverObj();
		cursorObj.SetActive(false);
		ShowBg(() =>
		{
			_mode = MODE.MULTI_BUTTON_SELECT;
		});
	}

	private void UpdateSelectedCoverObj()
	{
		for (int i = 0; i < dialogButtons.Count; i++)
		{
			// Each button is told whether it is the selected one, so at most one shows as
			// selected, with a 0.25s transition.
			dialogButtons[i].SetSelectedState((i == _selectedButtonIndex), 0.25f);
		}
	}

	private void ExecMultiButtonDecide()
	{
		AudioManager.Instance.PlaySe("decide42", 1.0f);

		HideBg(() =>
		{
			// Index 0 reports true and index 1 reports false.
			_yesNoDialogCallback?.Invoke(_selectedButtonIndex == 0);
		});
	}

	private void OnButtonSelectedByMouse(DialogButton dialogButton)
	{
		if (_mode != MODE.MULTI_BUTTON_SELECT)
		{
			return;
		}
		
		// Hovering the already selected button does nothing, so the cursor sound does not repeat.
		if (_selectedButtonIndex == dialogButtons.IndexOf(dialogButton))
		{
			return;
		}
		AudioManager.Instance.PlaySe("cursor8", 1.0f);
		_selectedButtonIndex = dialogButtons.IndexOf(dialogButton);
		UpdateSelectedCoverObj();
	}

	private void OnButtonClickedByMouse(DialogButton dialogButton)
	{
		if (_mode != MODE.MULTI_BUTTON_SELECT)
		{
			return;
		}
		// A click on an unselected button only selects it; a second click on the same button
		// confirms.
		if (_selectedButtonIndex != dialogButtons.IndexOf(dialogButton))
		{
			OnButtonSelectedByMouse(dialogButton);
		}
		else
		{
			ExecMultiButtonDecide();
		}
	}
}
