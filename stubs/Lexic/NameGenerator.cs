// Stand-in for the Lexic asset (NameGenerator): plain, a random name made of syllables.
using UnityEngine;

namespace Lexic {
	// Makes names from a first syllable, maxMiddle middle syllables at most, and a last syllable.
	// The scene's male and female name objects may set their own syllables.
	public class NameGenerator : MonoBehaviour {
		public string[] firstSyllables = { "Al", "Bel", "Cor", "Dar", "El", "Fen", "Gal", "Hal", "Is", "Jor", "Kal", "Lor", "Mar", "Nor", "Or", "Per", "Ron", "Sel", "Tor", "Val" };
		public string[] middleSyllables = { "a", "e", "i", "o", "an", "en", "in", "ar", "or", "el" };
		public string[] lastSyllables = { "dor", "wen", "ric", "na", "mir", "lia", "ton", "ra", "vin", "sa", "mond", "ly" };
		public int maxMiddle = 1;

		public string GetNextRandomName () {
			string name = firstSyllables[Random.Range (0, firstSyllables.Length)];
			int middles = Random.Range (0, maxMiddle + 1);
			for (int i = 0; i < middles; i++)
				name += middleSyllables[Random.Range (0, middleSyllables.Length)];
			name += lastSyllables[Random.Range (0, lastSyllables.Length)];
			return char.ToUpper (name[0]) + name.Substring (1).ToLower ();
		}
	}
}
