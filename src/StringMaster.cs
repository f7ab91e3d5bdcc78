/*
 * One localized string: a lookup key plus its text in ja, en, tc, sc and ko.
 */
using UnityEngine;

public class StringMaster : MasterBase
{
    public string key { get; private set; }
    public string ja { get; private set; }
    public string en { get; private set; }
    public string tc { get; private set; }
    public string sc { get; private set; }
    public string ko { get; private set; }
}
