/*
 * Names five pointer events, numbered 0 to 4 from enter to exit.
 */
using UnityEngine;

namespace uTools {
	public enum Trigger {
		OnPointerEnter 	= 0,
		OnPointerDown 	= 1,
		OnPointerClick 	= 2,
		OnPointerUp 	= 3,
		OnPointerExit 	= 4
    }
}
