/*
 * One NG word row: language code, stored word and displayed word.
 */
using UnityEngine;

public class NgWordMaster : MasterBase
{
    public string lang { get; private set; }
    public string word { get; private set; }
    public string disp_word { get; private set; }
}
