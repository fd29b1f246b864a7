/*
 * Shows a quest's detail panel with a paper sound while the button is held, and slides it away on
 * release.
 */
using System.Collections;
using UnityEngine;

public class QuestObject : MonoBehaviour
{

    public AudioClip questButtonPaper;
    public AudioSource source;
    public void OnMouseDownEvent()
    {
        source.PlayOneShot(questButtonPaper, 1);
        transform.Find("Panel").gameObject.SetActive(true);
        transform.Find("Panel").GetComponent<GUIAnimFREE>().MoveIn(GUIAnimSystemFREE.eGUIMove.SelfAndChildren);
    }
    public void OnMouseUpEvent()
    {
        StartCoroutine(unactiveMe(transform.Find("Panel").gameObject));
    }
    /// <summary>
    /// Waits 0.5 s so the slide-out animation can play before the panel is deactivated.
    /// </summary>
    IEnumerator unactiveMe(GameObject panel)
    {
        panel.GetComponent<GUIAnimFREE>().MoveOut(GUIAnimSystemFREE.eGUIMove.SelfAndChildren);
        yield return new WaitForSeconds(0.5f);
        panel.SetActive(false);
    }
}
