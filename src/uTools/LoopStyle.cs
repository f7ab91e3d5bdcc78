/*
 * Three repeat modes, Once, Loop and PingPong, numbered 0 to 2.
 */
using UnityEngine;

namespace uTools {
	public enum LoopStyle {
		Once 		= 0,
		Loop 		= 1,
		PingPong 	= 2
	}
}
