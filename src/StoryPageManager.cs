/*
 * Plays a three-page intro story, then loads the map page. Each page coroutine fades a black layer
 * in and shows that page's background and text. It destroys the previous page's objects, fades the
 * layer back out, plays the page's music and waits before starting the next page. Page 3 ends by
 * loading MapPage. The skip button cuts a page's wait short: it stops the running coroutines and
 * starts the next step directly.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;

public class StoryPageManager : GamePageManager
{
    public static StoryPageManager Instance;

    public GameObject[] bgArray;
    public GameObject[] textArray;

    public Image btnSkip;
    public Image blackLayer;
    public Particle2DSystem skipParticle;

    private int m_curPageId;

    void Awake()
    {
        Instance = this;
    }

    protected override void Init()
    {
    }

    protected override void OnLoadingRemoved()
    {
        ModuleManager.Instance.EnterModule("tabtale_noncore_story", false);
        StartCoroutine(ChangePage1());
    }

    public void OnSkip()
    {
        skipParticle.transform.position = btnSkip.transform.position;
        skipParticle.Play();
       
        AudioManager.Instance.PlaySoundEffect("UI/skip");
        // Taps are ignored until the next page sets raycastTarget back to true, so one page cannot
        // be skipped twice during a transition.
        btnSkip.raycastTarget = false;
       
        if (m_curPageId == 1)
        {
            AudioManager.Instance.StopMusicByPath("story/1");
            // Stopping every coroutine first keeps the interrupted page's timer from also starting
            // the next page, which would run that page twice.
            StopAllCoroutines();
            StartCoroutine(ChangePage2());
        }
        else if (m_curPageId == 2)
        {
            AudioManager.Instance.StopMusicByPath("story/2");
            StopAllCoroutines();
            StartCoroutine(ChangePage3());
        }
        else if (m_curPageId == 3)
        {
            AudioManager.Instance.StopMusicByPath("story/3");
            StopAllCoroutines();
            Loading.Create("MapPage");
        }
        
    }

    private IEnumerator ChangePage1()
    {
        m_curPageId = 1;
        blackLayer.gameObject.SetActive( true);
        bgArray[0].gameObject.SetActive(true);
        textArray[0].gameObject.SetActive(true);

        // Page 1 only fades the black layer out, and the skip button appears once that fade ends.
        yield return blackLayer.DOFade(0, 1f).WaitForCompletion();
        blackLayer.gameObject.SetActive(false);
        btnSkip.gameObject.SetActive(true);
        btnSkip.raycastTarget = true;
        AudioManager.Instance.PlayMusic("story/1");
        yield return new WaitForSeconds(8f);

        StartCoroutine(ChangePage2());
        
    }

    private IEnumerator ChangePage2()
    {
        m_curPageId = 2;
        blackLayer.gameObject.SetActive(true);
        yield return blackLayer.DOFade(1, 1f).WaitForCompletion();
        bgArray[1].gameObject.SetActive(true);
        textArray[1].gameObject.SetActive(true);
        btnSkip.raycastTarget = true;
        // The previous page is destroyed while the black layer is fully faded in, so the swap
        // happens out of sight.
        Destroy(textArray[0].gameObject);
        Destroy(bgArray[0].gameObject);
        yield return blackLayer.DOFade(0, 1f).WaitForCompletion();
        blackLayer.gameObject.SetActive(false);

        AudioManager.Instance.PlayMusic("story/2");
        yield return new WaitForSeconds(8f);

        StartCoroutine(ChangePage3());

    }

    private IEnumerator ChangePage3()
    {
        m_curPageId = 3;

        blackLayer.gameObject.SetActive(true);
        yield return blackLayer.DOFade(1, 1f).WaitForCompletion();
        bgArray[2].gameObject.SetActive(true);
        textArray[2].gameObject.SetActive(true);
        btnSkip.raycastTarget = true;
        Destroy(textArray[1].gameObject);
        Destroy(bgArray[1].gameObject);
        yield return blackLayer.DOFade(0, 1f).WaitForCompletion();
        blackLayer.gameObject.SetActive(false);

        AudioManager.Instance.PlayMusic("story/3");
        // The last page waits 9 seconds instead of 8 before the map loads.
        yield return new WaitForSeconds(9f);

        Loading.Create("MapPage");
    }

    
}
