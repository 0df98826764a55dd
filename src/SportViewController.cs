/*
 * Drives the exercise model for three pages with exercise IDs 1 to 3. Pages 1 and 2 freeze a
 * DragonBones armature, scrub its clip from a vertical slider and count up-and-down sweeps. On
 * page 3, exercise 2 scrubs from a circular slider and counts turns, exercise 1 is a treadmill run
 * whose distance grows on a timer, and exercise 3 is set up with a frozen armature and the slider
 * arrows. Progress goes to SportPageManager's UI controller, and reaching the goal calls
 * CompleteCurrentAnimation. SwitchPage must be called first, because it sets the model and
 * armature that the other methods use.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DragonBones;
using DG.Tweening;

public class SportViewController : BaseView
{
    public Transform container;

    public Slider sliderController;
    public CircleSlider circleSliderController;
    public RectTransform up;
    public RectTransform down;

    public Image sliderBarHandle;

    public RectTransform display;

    /// <summary>
    /// m_curAnimationCount counts finished sweeps or circle turns. m_maxAnimationCount, 10, is the
    /// goal for both.
    /// </summary>
    private int m_curAnimationCount = 0;
    private int m_maxAnimationCount = 10;
    bool m_isIncreasing = true;
    bool m_isStopAnimation = false;

    /// <summary>
    /// m_sliderValue is the last accepted slider position. OnSliderValueChange uses it to refuse
    /// movement in the wrong direction.
    /// </summary>
    float m_sliderValue;
    /// <summary>
    /// m_targetRunDistance is the distance the run needs. UpdateProgressTimer compares
    /// m_curRunDistance against it.
    /// </summary>
    float m_targetRunDistance = 100;
    string m_curAnimationName;

    int m_pageID = 0;
    int m_curAnimationID = 0;

    Transform sportModel;
    UnityArmatureComponent modelArmature;

    private float m_runSpeed = 0;
    private float m_curRunDistance = 0;
    private bool m_isRunComplete = false;
    private bool m_isPrompted = false; // true: 表示旁边的提示已经消失
    //Run Status
    private bool isRunAround = false;

    public void Init()
    {
    }

    /// <summary>
    /// On the way up the clip is shown at a progress equal to the slider value (0 to 0.5), and on
    /// the way down at 1 minus the value (0.5 to 1), so one full sweep plays the clip once from
    /// start to end. For example, a slider at 0.3 shows progress 0.3 while rising and 0.7 while
    /// falling.
    /// </summary>
    public void OnSliderValueChange()
    {
        if (m_isStopAnimation)
        {
            // Once stopped, every change snaps the slider back to 0, so a finished exercise cannot
            // be scrubbed again.
            sliderController.value = 0;
            return;
        }

        // One repetition is a full sweep up to 0.5 and back down to 0. While m_isIncreasing is true
        // the slider may only rise, and after that it may only fall. Any move against the allowed
        // direction snaps back to m_sliderValue.
        if (m_isIncreasing)
        {
            if (sliderController.value < m_sliderValue)
            {
                sliderController.value = m_sliderValue;
            }
            else
            {
                // Values within 0.001 of 0.5 or 0 count as reaching that end. The half sweep is
                // reported as progress too: with 3 of 10 sweeps done this shows 3.5 / 10 = 0.35.
                if (sliderController.value > 0.499f)
                {
                    ShowSliderDirection(false);
                    m_isIncreasing = false;
                    SportPageManager.Instance.uiController.ShowProgress((m_curAnimationCount + 0.5f) / m_maxAnimationCount);
                }
                m_sliderValue = sliderController.value;
                modelArmature.animation.GotoAndPlayByProgress(m_curAnimationName, sliderController.value, -1);
            }
        }
        else
        {
            if (sliderController.value > m_sliderValue)
            {
                sliderController.value = m_sliderValue;
            }
            else
            {
                m_sliderValue = sliderController.value;
                modelArmature.animation.GotoAndPlayByProgress(m_curAnimationName, 1 - sliderController.value, -1);
                if (sliderController.value < 0.001f)
                {
                    ShowSliderDirection(true);
                    m_isIncreasing = true;
                    m_curAnimationCount++;
                    SportPageManager.Instance.uiController.ShowProgress((float)m_curAnimationCount / m_maxAnimationCount);

                    // After 10 full sweeps the slider is disabled and the completion sequence
                    // starts.
                    if (m_curAnimationCount >= m_maxAnimationCount)
                    {
                        StopSlider();
                        CompleteCurrentAnimation();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Exactly one arrow is active: up while the slider must rise, down while it must fall.
    /// </summary>
    void ShowSliderDirection(bool isIncreasing)
    {
        if (isIncreasing)
        {
            up.gameObject.SetActive(true);
            down.gameObject.SetActive(false);
        }
        else
        {
            up.gameObject.SetActive(false);
            down.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// The handle stops taking raycasts, so it can no longer be grabbed. ChangeAnimation turns
    /// raycasts back on.
    /// </summary>
    void StopSlider()
    {
        m_isStopAnimation = true;
        up.gameObject.SetActive(false);
        down.gameObject.SetActive(false);
        sliderBarHandle.raycastTarget = false;
    }

    /// <summary>
    /// Choosing the same page again keeps the current model, while a change of page destroys it so
    /// the right prefab gets loaded. Page 3 loads nothing here, because ChangeAnimation builds a
    /// separate prefab for each of its exercises.
    /// </summary>
    public void SwitchPage(int pageID, int animationID)
    {
        bool isCreateModel = true;
        if (m_pageID != pageID)
        {
            if (sportModel != null)
            {
                DestroyImmediate(sportModel.gameObject);
                sportModel = null;
            }
        }
        else if (sportModel != null)
        {
            isCreateModel = false;
        }

        m_pageID = pageID;
        m_curAnimationID = animationID;
        if (pageID == 1)
        {
            if (isCreateModel)
            {
                sportModel = Instantiate(Resources.Load<Transform>("Sport_1"));
                sportModel.SetParent(container);
            }
            sportModel.localPosition = Vector3.zero;
            sportModel.localScale = Vector3.one;
            modelArmature = sportModel.GetComponentInChildren<UnityArmatureComponent>();
            // A time scale of 0 freezes the armature, so its pose changes only through
            // GotoAndPlayByProgress from the slider.
            modelArmature.animation.timeScale = 0;
            ChangeAnimation();
            AudioManager.Instance.PlaySoundEffect("lv5/1", 1, 0);
        }
        else if (pageID == 2)
        {
            if (isCreateModel)
            {
                sportModel = Instantiate(Resources.Load<Transform>("Sport_2"));
                sportModel.SetParent(container);
            }
            sportModel.localPosition = Vector3.zero;
            sportModel.localScale = Vector3.one;
            modelArmature = sportModel.GetComponentInChildren<UnityArmatureComponent>();
            modelArmature.animation.timeScale = 0;
            ChangeAnimation();
            AudioManager.Instance.PlaySoundEffect("lv5/2", 1, 0);
        }
        else if (pageID == 3)
        {
            ChangeAnimation();
        }
    }

    /// <summary>
    /// Resets the sweep count and reopens the slider handle, then picks the clip for the current
    /// page and exercise ID. An ID outside 1 to 3 leaves the previous clip name in place.
    /// </summary>
    void ChangeAnimation()
    {
        sliderBarHandle.raycastTarget = true;
        m_curAnimationCount = 0;
        if (m_pageID == 1)
        {
            SportPageManager.Instance.uiController.ShowPageUI(m_pageID, m_curAnimationID);

            if (m_curAnimationID == 1)
            {
                m_curAnimationName = "fubu";
                modelArmature.animation.Play(m_curAnimationName, 1);
                m_isStopAnimation = false;
                ShowSliderDirection(true);
            }
            else if (m_curAnimationID == 2)
            {
                m_curAnimationName = "tunbu1";
                modelArmature.animation.Play(m_curAnimationName, 1);
                m_isStopAnimation = false;
                ShowSliderDirection(true);
            }
            else if (m_curAnimationID == 3)
            {
                m_curAnimationName = "tuibu_1";
                modelArmature.animation.Play(m_curAnimationName, 1);
                m_isStopAnimation = false;
                ShowSliderDirection(true);
            }
        }
        else if (m_pageID == 2)
        {
            SportPageManager.Instance.uiController.ShowPageUI(m_pageID, m_curAnimationID);

            if (m_curAnimationID == 1)
            {
                m_curAnimationName = "wanju1";
                modelArmature.animation.Play(m_curAnimationName, 1);
                m_isStopAnimation = false;
                ShowSliderDirection(true);
                sportModel.localPosition = Vector3.zero;
            }
            else if (m_curAnimationID == 2)
            {
                m_curAnimationName = "yinla";
                modelArmature.animation.Play(m_curAnimationName, 1);
                m_isStopAnimation = false;
                ShowSliderDirection(true);
                // Only this exercise moves the model 2.5 units right. The other two on page 2 put
                // it back at the origin, so switching between them never keeps the offset.
                sportModel.localPosition = new Vector3(2.5f, 0, 0);
            }
            else if (m_curAnimationID == 3)
            {
                m_curAnimationName = "xiongtui";
                modelArmature.animation.Play(m_curAnimationName, 1);
                m_isStopAnimation = false;
                ShowSliderDirection(true);
                sportModel.localPosition = Vector3.zero;
            }
        }
        else if (m_pageID == 3)
        {
            // Each page 3 exercise destroys the previous model and instantiates its own prefab,
            // even when the page has not changed.
            if (sportModel != null)
            {
                DestroyImmediate(sportModel.gameObject);
                sportModel = null;
            }
            SportPageManager.Instance.uiController.ShowPageUI(m_pageID, m_curAnimationID);
            if (m_curAnimationID == 1)
            {
                sportModel = Instantiate(Resources.Load<Transform>("Sport_3_1"));
                sportModel.SetParent(container);
                sportModel.localPosition = Vector3.zero;
                sportModel.localScale = Vector3.one;
                modelArmature = sportModel.GetComponentInChildren<UnityArmatureComponent>();
                // The run model plays at normal speed, unlike the slider exercises, and starts
                // with its distance and completion flag reset.
                modelArmature.animation.timeScale = 1;
                m_curAnimationName = "fubu";
                modelArmature.animation.Play(m_curAnimationName, 1);
                m_isStopAnimation = false;
                m_curRunDistance = 0;
                m_isRunComplete = false;

                SportPageManager.Instance.uiController.ShowPageUI(m_pageID, m_curAnimationID);
                AudioManager.Instance.PlaySoundEffect("lv5/3", 1, 0);
            }
            else if (m_curAnimationID == 2)
            {
                sportModel = Instantiate(Resources.Load<Transform>("Sport_3_2"));
                sportModel.SetParent(container);
                sportModel.localPosition = Vector3.zero;
                sportModel.localScale = Vector3.one;
                m_curAnimationName = "caidanche";
                modelArmature = sportModel.GetComponentInChildren<UnityArmatureComponent>();
                modelArmature.animation.timeScale = 0;
                SportPageManager.Instance.uiController.ShowPageUI(m_pageID, m_curAnimationID);
                m_isStopAnimation = false;
                circleSliderController.ReSet();
                AudioManager.Instance.PlaySoundEffect("lv5/4", 1, 0);
            }
            else if (m_curAnimationID == 3)
            {
                sportModel = Instantiate(Resources.Load<Transform>("Sport_3_3"));
                sportModel.SetParent(container);
                sportModel.localPosition = Vector3.zero;
                sportModel.localScale = Vector3.one;
                m_curAnimationName = "animation";
                modelArmature = sportModel.GetComponentInChildren<UnityArmatureComponent>();
                modelArmature.animation.timeScale = 0;
                SportPageManager.Instance.uiController.ShowPageUI(m_pageID, m_curAnimationID);
                m_isStopAnimation = false;
                ShowSliderDirection(true);
                AudioManager.Instance.PlaySoundEffect("lv5/5", 1, 0);
            }
        }
    }

    /// <summary>
    /// Starts the run at speed 2. The distance timer ticks every 0.2 seconds, and the armature
    /// plays kaishi once before StartAnimationEvent switches it to zoulu. Calls are ignored once
    /// the run is complete.
    /// </summary>
    public void StartRun()
    {
        if (m_isRunComplete)
        {
            return;
        }

        // Until the first speed change, the hint arrow moves from the start button to the add
        // button.
        if (!m_isPrompted)
        {
            display.Find("start/pos/Arrow").gameObject.SetActive(false);
            display.Find("add/pos/Arrow").gameObject.SetActive(true);
        }
        
        m_runSpeed = 2;
        InvokeRepeating("UpdateProgressTimer", -1, 0.2f);
        modelArmature.animation.timeScale = 1;
        modelArmature.animation.Play("kaishi", 1);
        modelArmature.AddEventListener(EventObject.COMPLETE, StartAnimationEvent);
    }

    /// <summary>
    /// Removes itself on the first completion, so kaishi leads into zoulu only once. zoulu then
    /// plays with a play count of 0, which DragonBones treats as looping.
    /// </summary>
    void StartAnimationEvent(string type, EventObject listener)
    {
        if (listener.type == EventObject.COMPLETE) {
            modelArmature.RemoveEventListener(EventObject.COMPLETE, StartAnimationEvent);
            modelArmature.animation.Play("zoulu", 0);
        }
    }

    /// <summary>
    /// Calls CompleteCurrentAnimation only when the stop came from reaching the distance. A stop
    /// before that plays tanqi and leaves the run unfinished, so it can be started again.
    /// </summary>
    void StopAnimationEvent(string type, EventObject listener) {
        if (listener.type == EventObject.COMPLETE) {
            modelArmature.RemoveEventListener(EventObject.COMPLETE, StopAnimationEvent);
            if (m_isRunComplete) {
                CompleteCurrentAnimation();
            }
        }
    }

    /// <summary>
    /// Continues a stop from running: once the single zoulu ends, tanqi plays and
    /// StopAnimationEvent waits for it to end.
    /// </summary>
    void StopRunningToWalk(string type, EventObject listener) {
        if (listener.type == EventObject.COMPLETE)
        {
            modelArmature.RemoveEventListener(EventObject.COMPLETE, StopRunningToWalk);
            modelArmature.animation.Play("tanqi", 1);
            modelArmature.AddEventListener(EventObject.COMPLETE, StopAnimationEvent);
        }
    }

    /// <summary>
    /// Hides all hint arrows and stops the distance timer before the armature is sent through its
    /// stop clips.
    /// </summary>
    public void StopRun()
    {
        display.Find("stop/pos/Arrow").gameObject.SetActive(false);
        display.Find("add/pos/Arrow").gameObject.SetActive(false);
        display.Find("start/pos/Arrow").gameObject.SetActive(false);

        m_runSpeed = 0;
        CancelInvoke("UpdateProgressTimer");
        modelArmature.animation.timeScale = 1;
        // A stop from running passes through walk before tanqi. A stop from walking goes straight
        // to tanqi. Any other state gets no stop animation, and a start clip still playing no
        // longer leads into the walk.
        modelArmature.RemoveEventListener(EventObject.COMPLETE, StartAnimationEvent);
        if (modelArmature.animation.lastAnimationState.name == "paobu") {
            modelArmature.animation.Stop();
            modelArmature.animation.Play("zoulu", 1);
            modelArmature.AddEventListener(EventObject.COMPLETE, StopRunningToWalk);
        }
        else if (modelArmature.animation.lastAnimationState.name == "zoulu") {
            modelArmature.animation.Stop();
            modelArmature.animation.Play("tanqi", 1);
            modelArmature.AddEventListener(EventObject.COMPLETE, StopAnimationEvent);
        }
    }

    public void StartNormalRunning()
    {
        modelArmature.animation.Stop();
        modelArmature.animation.Play("paobu", 0);
    }

    /// <summary>
    /// Accepts speed IDs 2 to 10 only. For speed ID 5 the armature plays at 1.5 times speed and the
    /// run speed becomes 7, so each 0.2 second tick adds 0.7 to the distance. The first accepted
    /// call moves the hint arrow to the stop button and ends the prompting.
    /// </summary>
    public void ChangeRunSpeed(int speedId)
    {
        if (m_isRunComplete)
        {
            return;
        }

        if (!m_isPrompted)
        {
            display.Find("stop/pos/Arrow").gameObject.SetActive(true);
            display.Find("add/pos/Arrow").gameObject.SetActive(false);
            m_isPrompted = true;
        }
        

        if (speedId > 1 && speedId <11)
        {
            modelArmature.animation.timeScale = 1f + speedId * 0.1f;
            m_runSpeed = 2 + speedId;
        }
    }

    /// <summary>
    /// Each tick adds a tenth of the run speed. At the start speed of 2, the 100 distance takes 500
    /// ticks, about 100 seconds; at speed 12 it takes 84 ticks. Reaching the target shows full
    /// progress, marks the run complete and calls StopRun, and when the stop clips reach the end of
    /// tanqi, StopAnimationEvent completes the exercise.
    /// </summary>
    void UpdateProgressTimer() {
        m_curRunDistance = m_curRunDistance + m_runSpeed * 0.1f;
        if (m_curRunDistance < m_targetRunDistance) {
            SportPageManager.Instance.uiController.ShowProgress(m_curRunDistance / m_targetRunDistance);
        }
        else {
            SportPageManager.Instance.uiController.ShowProgress(1);
            SportPageManager.Instance.uiController.RunDisplayStop();
            m_isRunComplete = true;
            StopRun();
        }
    }

    /// <summary>
    /// Scrubs the clip to the circle slider's percentage. Nothing happens once the exercise is
    /// stopped.
    /// </summary>
    public void OnCircleSliderValueChange()
    {
        if (!m_isStopAnimation)
            modelArmature.animation.GotoAndPlayByProgress(m_curAnimationName, circleSliderController.PercentValue, -1);
    }

    /// <summary>
    /// Turn counts above 10 are not shown. A count of exactly 10 stops the circle slider and
    /// completes the exercise.
    /// </summary>
    public void OnAroundChange()
    {
        m_curAnimationCount = circleSliderController.aroundCount;
        if (m_curAnimationCount <= m_maxAnimationCount)
        {
            SportPageManager.Instance.uiController.ShowProgress((float)m_curAnimationCount / m_maxAnimationCount);

            if (m_curAnimationCount == m_maxAnimationCount)
            {
                StopCircleSlider();
            }
        }
    }

    void StopCircleSlider()
    {
        m_isStopAnimation = true;
        circleSliderController.transform.Find("Down").gameObject.SetActive(false);
        circleSliderController.Stop();
        CompleteCurrentAnimation();
    }

    /// <summary>
    /// Plays the particle effect, blocks input and pops up the tip board checkmark for this
    /// exercise. The page UI hides after 0.5 seconds, and 3.5 seconds later, 4 seconds in all, the
    /// page returns to the selection and removes the block layer.
    /// </summary>
    void CompleteCurrentAnimation()
    {
        GamePageManager.gamePageInstance.PlayFullScreenParticle(true);

        BlockLayer.Show("BlockLayer2", true, false);
        SportPageManager.Instance.tipBoard.ShowPopupAnimation(m_curAnimationID, true);
        Sequence seq = DOTween.Sequence();
        seq.AppendInterval(0.5f);
        seq.AppendCallback(() => {
            SportPageManager.Instance.uiController.HidePageUI();
        });
        seq.AppendInterval(3.5f);
        seq.AppendCallback(() => {
            SportPageManager.Instance.BackToSelect(m_pageID, m_curAnimationID);
            BlockLayer.Remove();
        });
    }
}
