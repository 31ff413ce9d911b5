/*
 * Counts the moves left and allows another move until the count reaches 0. Other scripts reach the
 * single instance through GetInstance after Awake.
 */
using UnityEngine;

public class MenuController : MonoBehaviour {

	// The default -1 never reaches 0: no limit
	public int movesLeft = -1;

	private static MenuController instance;

	void Awake () {
		instance = this;
	}

	public static MenuController GetInstance () {
		return instance;
	}

	public bool CanMakeNextMove () {
		return movesLeft != 0;
	}

	public void MakeMove () {
		movesLeft--;
	}
}
