/*
 * Forward and Reverse hold opposite signs, 1 and -1, and Toggle is 0.
 */
using UnityEngine;

namespace uTools {
	public enum PlayDirection {
		Reverse 	= -1,
		Toggle 		= 0,
		Forward 	= 1
	}
}
