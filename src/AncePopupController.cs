/*
 * Runs the squeeze popup. On show, the squeeze area is reset and its finish callback plays the
 * squeeze animation, which ends the popup as finished after 0.9 seconds. The close button ends it
 * as unfinished. Both paths go through Complete, which reports the result to the spa view and to
 * the SetCloseDelegate callback and then closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class AncePopupController : BasePopUp {

    public Transform ance;
    public Transform hand;
    public AnceSqueeze squeeze;

    public Image black;

    public int currentCount;

    private bool m_bFinish;


    bool m_isCompleted;
    public bool isComplete
    {
        get { return m_isCompleted; }
    }

    protected override void OnShow()
    {
        base.OnShow();

        // Registered on each show so the squeeze area calls back into this instance, and Reset
        // lets it fire again.
        squeeze.SetFinishDelegete(() =>
        {
            OnSqueeze();
        });
        squeeze.Reset();
    }

    IEnumerator Complete(bool finish)
    {
        m_bFinish = finish;
        yield return new WaitForSeconds(0);

        // The result is hooked to the close event instead of being raised here, so the caller
        // hears it as the popup closes.
        onCloseEvent.AddListener(() =>
        {
            if (OnSqueezeFinish != null)
                OnSqueezeFinish(finish);
        });
        m_isCompleted = true;
        black.gameObject.SetActive(false);
        SpaPageManager.Instance.viewController.ClearOneAnce(m_bFinish);
        Close();
    }

    public void OnClickClose()
    {
        StartCoroutine(Complete(false));
    }

    public IEnumerator AnceAnim()
    {
        hand.gameObject.SetActive(false);
        ance.GetComponent<Animator>().enabled = true;

        AudioManager.Instance.PlaySoundEffect("Effect/pimple_squezz");
        
        yield return new WaitForSeconds(0.9f);
        StartCoroutine(Complete(true));
    }
    public event Action<bool> OnSqueezeFinish;
    public void SetCloseDelegate(Action<bool> callback)
    {
        // Assigning null first drops earlier subscribers, so only the latest callback receives the
        // result.
        OnSqueezeFinish = null;
        OnSqueezeFinish = callback;
    }

    public void OnSqueeze()
    {
        StartCoroutine(AnceAnim());
    }
}
