using UnityEngine;

/// <summary>
/// A level's opening storyboard: its image from the streaming assets and its narration; it closes
/// itself after its time.
/// </summary>
public class StoryBoardPopup : BasePopUp
{
    public SpriteRenderer board;

    private string m_Image;
    private string m_Voice;
    private float m_Duration;

    public static StoryBoardPopup ShowStoyBoard(string image, string voice, float duration = 4f)
    {
        StoryBoardPopup popup = Show<StoryBoardPopup>("StoryBoardPopup");
        popup.m_Image = image;
        popup.m_Voice = voice;
        popup.m_Duration = duration;
        return popup;
    }

    protected override void OnShow()
    {
        base.OnShow();
        StartCoroutine(LoadSpriteAndReplace(m_Image, board));
        AudioManager.Instance.PlaySoundEffect(m_Voice, 1f, 0f);
        Invoke("Close", m_Duration);
    }
}
