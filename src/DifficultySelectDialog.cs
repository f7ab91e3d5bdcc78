/*
 * A SelectDialog that asks the player to confirm a difficulty. SetData shows the merit
 * descriptions that apply to the given level. It also masks words from the temporary mosaic list
 * inside the second merit text, and it fills the body with the confirm message that names the
 * difficulty. SimpleShow creates the dialog from its prefab, then calls SetData and Show in that
 * order with the same callback. Awake and Update only forward to the base class.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DifficultySelectDialog : SelectDialog{
	private static string prefabPath = "Prefab/ui/DifficultySelectDialog";

	public GameObject merit1DescObj;
	public GameObject merit2DescObj;
	public GameObject merit3DescObj;
	public GameObject noMeritDescObj;
	public Text merit2UiBodyText;

	//---------------------------------------------------
	private Action<bool> _callback;

	//---------------------------------------------------
	public static DifficultySelectDialog CreateInstance(){
        GameObject obj = ((GameObject)Instantiate(Resources.Load(prefabPath)));
		return obj.GetComponent<DifficultySelectDialog>();
	}

	//null=cancelを想定
	static public void SimpleShow( int difficulty, Action<bool> callback=null ){
		DifficultySelectDialog dialog = CreateInstance();
		dialog.SetData(difficulty,callback);
		dialog.Show(callback);
	}

	new protected void Awake() {
		base.Awake();
	}

	new protected void Update(){
		base.Update();
	}

	public void SetData( int difficulty, Action<bool> callback ) {
		_callback = callback;

		UpdateMeritObjs(difficulty);

		string merit2DisplayText = StringMasterManager.Instance.Get("CONFIG_DIFFICULTY_MERIT_2_TEXT");
		foreach( string word in TalkTempMosaicWordList.GetTempMosaicWordList() ){
			if( word.Length != 1 && merit2DisplayText.Contains(word) ){
				int halfPos = word.Length/2;
				// Swaps the middle letter for MOSAIC_REPLACE_LETTER: for "ABCDE" halfPos is 2,
				// giving "AB●DE". One-letter words are skipped above, so a word is never fully
				// hidden.
				string mosaicWord = word.Substring(0,halfPos) + Define.MOSAIC_REPLACE_LETTER + word.Substring(halfPos+1,word.Length -(halfPos+1));
				// Replace masks every occurrence of the word in the text, not just the first.
				merit2DisplayText = merit2DisplayText.Replace(word,mosaicWord);
			}
		}
		merit2UiBodyText.text = merit2DisplayText;

		bodyText.text = StringMasterManager.Instance.Get("DIALOG_DIFFICULTY_CONFIRM",new string[]{GetDifficultyText(difficulty)});
	}

	//--------------------------------------
	private void UpdateMeritObjs(int difficulty){
		// Values outside 0 to 2 match no case and leave the objects as they are in the prefab.
		switch(difficulty){
			case(0):  //EASY
				merit1DescObj.SetActive(true);
				merit2DescObj.SetActive(true);
				merit3DescObj.SetActive(true);
				noMeritDescObj.SetActive(false);
				break;
			case(1):  //NORMAL
				merit1DescObj.SetActive(false);
				merit2DescObj.SetActive(true);
				merit3DescObj.SetActive(false);
				noMeritDescObj.SetActive(false);
				break;
			case(2):  //HARD
				merit1DescObj.SetActive(false);
				merit2DescObj.SetActive(false);
				merit3DescObj.SetActive(false);
				noMeritDescObj.SetActive(true);
				break;
		}
	}

	private string GetDifficultyText( int index ){
		// Keys are one-based: difficulty 0 reads CONFIG_DIFFICULTY_1.
		return StringMasterManager.Instance.Get("CONFIG_DIFFICULTY_"+(index+1).ToString());
	}
}
