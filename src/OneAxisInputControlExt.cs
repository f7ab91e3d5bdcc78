/*
 * Adds a 0.5-threshold rising-edge test so analog axes act like button presses.
 */
using UnityEngine;
using InControl;

public static class OneAxisInputControlExt {
		public static bool WasDown( this OneAxisInputControl self, float value=0.5f ) {
			return value <= self.Value && self.LastValue <= value;
		}
}
