/*
 * Eight directions: four straight and four diagonal, the diagonals named horizontal part first.
 */
using UnityEngine;

public enum bl_Guidance {
	Up,
	Down,
	Left,
	Right,
	LeftUp,
	RightUp,
	LeftDown,
	RightDown,
}
