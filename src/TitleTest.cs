/*
 * Button handler that pops a floating "hello" HUD text at this object, with a random size from 10
 * to 12.
 */
using UnityEngine;

public class TitleTest : Photon.MonoBehaviour {



	public void buttontest () {
		string text = "hello";
		HUDTextInfo info = new HUDTextInfo(transform, text);
		info.Size = Random.Range(10, 13);
		bl_UHTUtils.GetHUDText.NewText(info);
	}
}
