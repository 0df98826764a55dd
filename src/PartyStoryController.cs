/*
 * Plays a scripted party dialogue between a girl and a boy character. SetGirl must run before
 * StartStory, since the coroutine reads girArmature. StartAnim slides both characters in, then
 * shows five alternating lines through talkUIController, each with a sound and an armature
 * animation. It then hides the bubble, plays a closing sound and reports completion to
 * DressPageManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DragonBones;
using DG.Tweening;
public class PartyStoryController : MonoBehaviour
{
    public Material boyMat;
    private Texture m_boyTex;

    public UnityArmatureComponent girArmature;
    public UnityArmatureComponent boyArmature;

    public TalkUIController talkUIController;

    public void Init()
    {
    }

    private void OnDisable()
    {
    }

    public void SetGirl(Transform girl)
    {
        // Reparents the girl, places her at a fixed local spot at unit scale, then takes the
        // armature from her children.
        girl.SetParent(transform);

        girl.localPosition = new Vector3(6.16f, -4.36f, 0);
        girl.localScale = Vector3.one;

        girArmature = girl.GetComponentInChildren<UnityArmatureComponent>();
    }

    public void StartStory()
    {
        StartCoroutine(StartAnim());
    }

    IEnumerator StartAnim()
    {

        // Both tweens move the armatures' parents and last 0.8 s; only the girl's is awaited,
        // which also covers the boy's.
        boyArmature.transform.parent.DOLocalMoveX(-4.67f,.8f);
        yield return girArmature.transform.parent.DOLocalMoveX(1.32f, .8f).WaitForCompletion();

        talkUIController.gameObject.SetActive(true);

        string voice = "Hi there.";
        ShowLeft(voice, "lv7/story/1", "party_duihua1", "party_duihua1");

        // Waits are fixed times, not tied to clip length; the whole sequence takes 0.8 + 1.2 + 1.1
        // + 4.0 + 3.0 + 1.6 + 1.6 = 13.3 seconds.
        yield return new WaitForSeconds(1.2f);

        voice = "Hey!";
        ShowRight(voice, "lv7/story/2", "party_duihua2", "party_duihua2");
        yield return new WaitForSeconds(1.1f); 

        voice = "Can I buy you a drink? It would be my pleasure to know you.";
        ShowLeft(voice, "lv7/story/3", "party_duihua3", "party_duihua3");

        yield return new WaitForSeconds(4.0f);

        voice = "You're so sweet, My name's Skylar.";
        ShowRight(voice, "lv7/story/4", "party_duihua4", "party_duihua4");

        yield return new WaitForSeconds(3.0f);
        voice = "And I'm John.";
        ShowLeft(voice, "lv7/story/5", "party_duihua5", "party_duihua5");

        yield return new WaitForSeconds(1.6f);

        talkUIController.gameObject.SetActive(false);
        AudioManager.Instance.PlaySoundEffect("lv7/story/6",1);
        yield return new WaitForSeconds(1.6f);
        print("over");
        DressPageManager.Instance.CompleteStory();
    }
    void ShowLeft(string strVoice, string voice,string girlAnimation,string boyAnimation)
    {
        // The bubble moves to local x -84 for left lines and to 100 for right lines before its
        // text is set.
        talkUIController.transform.localPosition = new Vector3(-84f, 0);
        talkUIController.ShowLeft(strVoice, voice, isAutoPlay: true);
        if (!string.IsNullOrEmpty(girlAnimation))
        {
            // Play count 1 plays the named animation once; both characters get the same animation
            // name on each line, and an empty name leaves that character as it is.
            girArmature.animation.Play(girlAnimation, 1);
        }
        if (!string.IsNullOrEmpty(boyAnimation))
        {
            boyArmature.animation.Play(boyAnimation, 1);
        }
    }
    void ShowRight(string strVoice, string voice, string girlAnimation, string boyAnimation)
    {
        talkUIController.transform.localPosition = new Vector3(100f, 0);
        talkUIController.ShowRight(strVoice, voice,isAutoPlay: true);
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
