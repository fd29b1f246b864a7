/*
 * Relays the UI shoot button to the assigned player, aiming along its mesh's right (local x) axis.
 */
using UnityEngine;

public class UiPlayer : MonoBehaviour {

	public Transform player;

	public void	shoot()
	{
		player.GetComponent<PlayerAction> ().dir = player.Find ("mesh").transform.right;
		player.GetComponent<PlayerAction> ().shoot ();
	}
}
