/*
 * Shows one line of dialogue in the left or the right bubble and hides the other bubble; the voice
 * plays only when auto play is on.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>The speech bubbles of a dialogue: one line at a time, on the left or the right.</summary>
public class TalkUIController : MonoBehaviour
{
    public GameObject leftBubble;
    public GameObject rightBubble;
    public Text leftText;
    public Text rightText;

    public void ShowLeft(string text, string voice, bool isAutoPlay)
    {
        Show(leftBubble, leftText, rightBubble, text, voice, isAutoPlay);
    }

    public void ShowRight(string text, string voice, bool isAutoPlay)
    {
        Show(rightBubble, rightText, leftBubble, text, voice, isAutoPlay);
    }

    private void Show(GameObject bubble, Text label, GameObject other, string text, string voice, bool isAutoPlay)
    {
        // Each of the bubble, the label and the other bubble is skipped when unassigned, so a
        // scene may have only one side.
        if (other != null)
        {
            other.SetActive(false);
        }
        if (bubble != null)
        {
            bubble.SetActive(true);
        }
        if (label != null)
        {
            label.text = text;
        }
        if (isAutoPlay)
        {
            AudioManager.Instance.PlaySoundEffect(voice, 1f, 0f);
        }
    }
}
