// Stand-in for the UHT asset (bl_UHTUtils, bl_HUDText, HUDTextInfo): plain floating texts, kept for their lifetime and not drawn.
using System.Collections.Generic;
using UnityEngine;

// One floating text over a target.
public class HUDTextInfo {
	public string Text;
	public int Size = 12;
	public Color Color = Color.white;
	// Seconds the text stays up.
	public float LifeTime = 2f;
	// Seconds left once shown (bl_HUDText's own).
	internal float timeLeft;

	public HUDTextInfo (Transform target, string text) {
		Text = text;
	}
}

// The scene's floating texts. Each text given to NewText stays in texts until its lifetime is up.
public class bl_HUDText : MonoBehaviour {
	public List<HUDTextInfo> texts = new List<HUDTextInfo> ();

	public void NewText (HUDTextInfo info) {
		info.timeLeft = info.LifeTime;
		texts.Add (info);
	}

	void Update () {
		for (int i = texts.Count - 1; i >= 0; i--) {
			texts[i].timeLeft -= Time.deltaTime;
			if (texts[i].timeLeft <= 0)
				texts.RemoveAt (i);
		}
	}
}

public static class bl_UHTUtils {
	// The scene's bl_HUDText, or null when there is none.
	public static bl_HUDText GetHUDText {
		get {
			foreach (bl_HUDText hud in UnityHost.FindAll<bl_HUDText> ())
				return hud;
			return null;
		}
	}
}
