/*
 * Writes a random whole number from min to max inclusive into the attached Text, on Start and on
 * each Refresh call.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TextRandomNumReplacer : MonoBehaviour
{
    public int min;
    public int max;
    private Text txt;

    private void Start() {
        UpdateData();
    }

    public void Refresh() {
        UpdateData();
    }

    private void UpdateData() {
        if(txt == null) {
            txt = GetComponent<Text>();
        }

        if(txt != null){
            // The int overload of Random.Range excludes its upper bound, so max+1 makes max
            // possible. For example, min 0 and max 3 gives 0 to 3. A result of 0 is shown as empty
            // text.
            var r = UnityEngine.Random.Range(min, max+1); 
            if(r == 0) 
            {
                txt.text = "";
            } 
            else 
            {
                txt.text = r.ToString();
            }
        }
    }
}
