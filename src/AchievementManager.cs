/*
 * Dialog button values and callback signatures for OK and yes/no dialogs.
 */
using UnityEngine;

public enum DIALOG_BUTTON {
	NONE = 0,
	OK = 1,
	YES = 2,
	NO = 3,
	MAX = 4,
}

public delegate void OnPressedOK();
public delegate void OnPressedYesNo(DIALOG_BUTTON button);
