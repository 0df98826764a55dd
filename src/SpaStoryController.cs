/*
 * Plays the level 3 phone-call cutscene, using two DragonBones armatures and a talk bubble.
 * StartAnim moves the characters in, then alternates left and right lines. Each line sets the
 * bubble position, text, voice clip and both characters' animations, and stays up for a fixed
 * wait. At the end it hangs up and hands control to SpaPageManager.StartGame. OnDisable writes
 * m_girlTex back to girlMat when both are set.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

using DragonBones;

public class SpaStoryController : BaseView
{
    public Transform bg2;
    public Material girlMat;
    public Material boyMat;
    Texture m_girlTex;
    Texture m_boyTex;

    public UnityArmatureComponent girArmature;
    public UnityArmatureComponent boyArmature;

    public TalkUIController talkUIController;

    public void Init()
    {

    }
    void OnDisable()
    {
        if (girlMat && m_girlTex)
            girlMat.mainTexture = m_girlTex;
    }

    public void StartStory()
    {
        StartCoroutine(StartAnim());
    }

    private IEnumerator StartAnim()
    {
        AudioManager.Instance.PlaySoundEffect("lv3/phone_ring");//音效
        yield return girArmature.transform.parent.DOLocalMoveX(-1.62f, 0.8f).WaitForCompletion();
        // A playTimes of 1 plays each DragonBones animation once.
        girArmature.animation.Play("dianhua_duihua1", 1);
        boyArmature.animation.Play("dianhua_duihua1", 1);
        yield return new WaitForSeconds(0.5f);
        yield return bg2.DOLocalMoveY(-1.6f, 0.5f).WaitForCompletion();
        yield return boyArmature.transform.parent.DOLocalMoveY(-8.85f, 0.8f).WaitForCompletion();

        talkUIController.gameObject.SetActive(true);

        string voice = "Hey Skylar, I need to tell you something.";
        ShowRight(voice, "lv3/story/1", "dianhua_duihua2", "dianhua_duihua2");
        // These fixed waits decide how long each line stays before the next one replaces it.
        yield return new WaitForSeconds(3);

        voice = "What's wrong, sweet heart?";
        ShowLeft(voice, "lv3/story/2", "dianhua_duihua3", "dianhua_duihua3");
        yield return new WaitForSeconds(1.5f);

        voice = "You are such a nice girl. But I think we're not meant for each other.";
        ShowRight(voice, "lv3/story/3", "dianhua_duihua4", "dianhua_duihua4");
        yield return new WaitForSeconds(4.3f);

        voice = "What do you mean?";
        ShowLeft(voice, "lv3/story/4", "dianhua_duihua5", "dianhua_duihua5");
        yield return new WaitForSeconds(1.5f);

        voice = "Let's split up, we won't work out.";
        ShowRight(voice, "lv3/story/5", "dianhua_duihua6", "dianhua_duihua6");
        yield return new WaitForSeconds(2.6f);

        voice = "WHAT?";
        ShowLeft(voice, "lv3/story/6", "dianhua_duihua7", "dianhua_duihua7");
        yield return new WaitForSeconds(1.2f);

        talkUIController.gameObject.SetActive(false);
        girArmature.animation.Play("dianhua_duihua8", 1);
        boyArmature.animation.Play("dianhua_duihua8", 1);
        yield return new WaitForSeconds(0.5f);

        AudioManager.Instance.PlaySoundEffect("lv3/phone_hang");//音效

        girArmature.animation.Play("dianhua_duihua9", 1);
        boyArmature.animation.Play("dianhua_duihua9", 1);
        yield return new WaitForSeconds(1.5f);

        print("over");
        // Runs on SpaPageManager's instance because StartGame destroys this story object. A
        // coroutine started on this object would stop with it.
        SpaPageManager.Instance.StartCoroutine(SpaPageManager.Instance.StartGame());
    }

    void ShowLeft(string strVoice, string voice, string girlAnimation, string boyAnimation)
    {
        var rtf = talkUIController.transform as RectTransform;
        // Left lines place the bubble upper left; right lines place it at a different fixed local
        // position.
        rtf.localPosition = new Vector3(-44f, 238);
        talkUIController.ShowLeft(strVoice, voice, true);
        // An empty or null animation name leaves that character's current animation playing.
        if (!string.IsNullOrEmpty(girlAnimation))
        {
            girArmature.animation.Play(girlAnimation, 1);
        }
        if (!string.IsNullOrEmpty(boyAnimation))
        {
            boyArmature.animation.Play(boyAnimation, 1);
        }
    }

    void ShowRight(string strVoice, string voice, string girlAnimation, string boyAnimation)
    {
        var rtf = talkUIController.transform as RectTransform;
        rtf.localPosition = new Vector3(0, -128);
        talkUIController.ShowRight(strVoice, voice, true);

        if (!string.IsNullOrEmpty(girlAnimation))
        {
            girArmature.animation.Play(girlAnimation, 1);
        }
        if (!string.IsNullOrEmpty(boyAnimation))
        {
            boyArmature.animation.Play(boyAnimation, 1);
        }
    }
}
