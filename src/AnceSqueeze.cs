/*
 * Detects one squeeze gesture and raises OnSqueezeFinish once, then stays silent until Reset
 * clears finish. With fewer than two touches it reads mouse input: a press, then a drag farther
 * than minDistance from the press point, counts. With two or more touches it measures the gap
 * between the first two every frame and counts any frame where that gap has grown.
 */
using System;
using UnityEngine;

public class AnceSqueeze : MonoBehaviour
{

    /// <summary>
    /// Compared with Input.mousePosition, so it is in screen pixels. With 20, pressing at (100,100)
    /// and moving to (112,116) is exactly 20 and does not count, while moving to (115,120) is 25
    /// and does.
    /// </summary>
    public float minDistance = 20;
    public bool finish;

    bool m_isDown = false;
    float preX;
    float preY;
    Vector3 prePos;

    bool m_IsTwoFinger = false;
    float m_LastDistance = 0;

    bool playSound;

    public event Action OnSqueezeFinish;
    void Update()
    {
        if (Input.touchCount < 2)
        {
            // After a pinch, single-pointer input is ignored until m_IsTwoFinger is cleared once no
            // finger is down (below). A new pinch compares with no earlier distance.
            m_LastDistance = 0;
            if (m_IsTwoFinger == false)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    OnTouchDown();
                }

                if (Input.GetMouseButton(0))
                {
                    OnTouchMove();
                }

                if (Input.GetMouseButtonUp(0))
                {
                    OnTouchUp();
                }
            }
        }
        else
        {
            Touch t0 = Input.touches[0];
            Touch t1 = Input.touches[1];

            float dx = t0.position.x - t1.position.x;
            float dy = t0.position.y - t1.position.y;

            float distance = Mathf.Sqrt(dx * dx + dy * dy);

            // Zero means this pinch has no earlier frame, so its first frame only records a
            // distance. A gap of 150 followed by 160 fires; 160 followed by 150 does not.
            if (m_LastDistance != 0 && m_LastDistance < distance && finish == false)
            {
                finish = true;

                if (!playSound)
                {
                    playSound = true;

                }

                if (OnSqueezeFinish != null)
                    OnSqueezeFinish();
            }

            m_LastDistance = distance;
            m_IsTwoFinger = true;
        }

        //改变标记
        if (Input.touchCount == 0)
        {
            m_IsTwoFinger = false;
        }
    }

    void OnTouchDown()
    {
        m_isDown = true;
        // The move threshold is measured from this press point, not from the previous frame, so
        // slow drags still add up.
        prePos = Input.mousePosition;
    }

    void OnTouchMove()
    {
        if (m_isDown && Vector3.Distance(prePos, Input.mousePosition) > minDistance && finish == false)
        {
            finish = true;
            if (!playSound)
            {
                playSound = true;
            }

            if (OnSqueezeFinish != null)
                OnSqueezeFinish();
        }
    }

    void OnTouchUp()
    {
        m_isDown = false;
    }

    public void Reset()
    {
        finish = false;
    }

    public void SetFinishDelegete(Action callback)
    {
        // Clearing first leaves the given callback as the only subscriber.
        OnSqueezeFinish = null;
        OnSqueezeFinish = callback;
    }
}
