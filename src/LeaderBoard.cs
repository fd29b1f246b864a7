/*
 * Holds one player name and score pair for a leaderboard entry.
 */
using UnityEngine;

public class Leaderboard
{
	public string playerName;
	public int score;
	public Leaderboard(string _playerName, int _score) {
		playerName = _playerName;
		score = _score;
	}
}
