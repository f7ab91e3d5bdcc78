/*
 * Declares a callback that takes a sender and the changed property's name.
 */
using UnityEngine;

public delegate void SROptionsPropertyChanged(object sender, string propertyName);
