// Stand-in for the SA.Analytics.Google asset (Manager, Client): plain, nothing is sent; the hits are remembered.
using System.Collections.Generic;
using UnityEngine;

namespace SA.Analytics.Google {
	public static class Manager {
		static readonly Client client = new Client ();

		static Manager () {
			UnityHost.OnReset += Reset;
		}

		public static Client Client {
			get { return client; }
		}

		public static void StartTracking () {
		}

		static void Reset () {
			client.hits.Clear ();
		}
	}

	public class Client {
		// The screen names sent, oldest first.
		public List<string> hits = new List<string> ();

		public void SendScreenHit (string screenName) {
			hits.Add (screenName);
		}
	}
}
