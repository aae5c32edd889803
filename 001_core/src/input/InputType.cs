/*
 * Enumerates seven input kinds; end equals 7, the count before it.
 */
using UnityEngine;


namespace input {
	public enum InputType {

		Input_Left, Input_Right, Input_Up, Input_Down,
		Input_ButtonA, Input_ButtonB, Input_ButtonPause,

		end
	}
}
