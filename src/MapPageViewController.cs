/*
 * Drives the level map. On wake it marks the unlocked road segments (at most seven, or all seven
 * when every level is unlocked) with the unlocked sprite and enables their colliders so they can
 * be tapped. A tap bounces the segment, takes the level number from its name, and saves it as the
 * current level. It then zooms the map container toward that level and loads the level's scene
 * when the zoom ends. StartGame reads a one-time unlock notice from the shared page data and plays
 * a burst on the new segment.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class MapPageViewController : MonoBehaviour
{
    public Transform container;
    public Transform roadLvs;

    public Sprite mapStatusUnlocked;
    public Sprite mapStatusCurrent;
    public Sprite mapStatusClick;
    public Particle2DSystem levelButtonParticle;

    private bool m_HaveUnlockMap = false;
    private int m_CurrentUnlockMap = 0;

    private int m_CurrentLv;
    private int m_NextLv;
    void Awake()
    {
        // The map has seven road segments, so the saved unlock count is capped at 7; roadLvs must
        // hold at least seven children in level order.
        int unlockMap = UnlockManager.instance.GetUnlockMapLevel();
        if(unlockMap> 7)
        {
            unlockMap = 7;
        }
        if (UnlockManager.instance.GetUnlockAllLevel())
        {
            unlockMap = 7;
        }
        for (int i = 0; i < unlockMap; i++)
        {
            Transform road = roadLvs.GetChild(i);
            road.GetComponent<SpriteRenderer>().sprite = mapStatusUnlocked;
            road.GetComponent<Collider2D>().enabled = true;
        }

        m_CurrentLv = UnlockManager.currentLv;
    }

    public void UnlockLevels()
    {
        for (int i=0;i< 7; i++)
        {
            Collider2D mapCollider = roadLvs.GetChild(i).GetComponent<Collider2D>();
            if(!mapCollider.enabled)
            {
                mapCollider.enabled = true;
                mapCollider.GetComponent<SpriteRenderer>().sprite = mapStatusUnlocked;
            }
        }
    }

    public void Init()
    {
        // currentLv is 1-based: level 3 marks child 2. It must be at least 1, or GetChild gets a
        // negative index.
        roadLvs.GetChild(UnlockManager.currentLv - 1).GetComponent<SpriteRenderer>().sprite = mapStatusCurrent;
    }

    public void StartGame()
    {

        if (BasePageManager.sharedData.ContainsKey("UnlockedMap"))
        {
            m_CurrentUnlockMap = (int)BasePageManager.sharedData["UnlockedMap"];
            // Removing the key makes the unlock burst play once, not on every later StartGame.
            BasePageManager.sharedData.Remove("UnlockedMap");
            m_HaveUnlockMap = true;
            if (m_CurrentUnlockMap <= 7)
            {
                Transform road = roadLvs.GetChild(m_CurrentUnlockMap - 1);
                GamePageManager.gamePageInstance.PlayTogetherParticle(road.position);
            }
        }
    }

    void OnDisable()
    {

    }

    private void OnClick(SpriteLayerInputManager.TouchEvent evt)
    {
        BlockLayer.Show("BlockLayer2", true, false);
        
        AudioManager.Instance.PlaySoundEffect("UI/hd_fx_sys_itemplus", 1f, 0);
        // The level comes from the tapped object's name minus its first character, so a segment
        // named with one leading letter then 4 loads level 4; any other name makes int.Parse
        // throw.
        m_NextLv = int.Parse(evt.pointerOnObject.name.Substring(1));
        GamePageManager.gamePageInstance.PlayTogetherParticle(evt.pointerOnObject.transform.position);
        Sequence sequence = DOTween.Sequence();
        Vector3 oldScale = new Vector3(1, 1, 1);
        float iniX = 0.13f;
        float time = 0.5f;
        // Squash-and-stretch bounce: with iniX 0.13 the scale goes to 1.13 by 0.87 over 0.125 s,
        // then to 0.87 by 1.13 over 0.125 s, then back to 1 over about 0.167 s.
        sequence.Append(evt.pointerOnObject.transform.DOScale(new Vector3(oldScale.x+iniX, oldScale.y-iniX, 1), time/4));
        sequence.Append(evt.pointerOnObject.transform.DOScale(new Vector3(oldScale.x-iniX, oldScale.y+iniX, 1), time/4));
        sequence.Append(evt.pointerOnObject.transform.DOScale(new Vector3(oldScale.x, oldScale.y, 1), time/3));
        sequence.Play();
        // Called right away, not after the bounce, so the bounce and the map zoom run at the same
        // time.
        LoadNextLv();
    }

    void LoadNextLv()
    {
        string nextLv = "Level1";
        Vector3 nextMapPos = new Vector3(0, 1.95f, 0);
        if (m_NextLv == 2)
        {
            nextLv = "Level2";
            nextMapPos = new Vector3(0, 1.95f, 0);

        }
        else if(m_NextLv == 3)
        {
            nextLv = "Level3";
            nextMapPos = new Vector3(0, 1.36f, 0);
        }
        else if (m_NextLv == 4)
        {
            nextLv = "Level4";
            nextMapPos = new Vector3(0, 0f, 0);
        }
        else if (m_NextLv == 5)
        {
            nextLv = "Level5";
            nextMapPos = new Vector3(-1.04f, -0.75f, 0);
        }
        else if (m_NextLv == 6)
        {
            nextLv = "Level6";
            nextMapPos = new Vector3(0, -1.93f, 0);
        }
        else if (m_NextLv == 7)
        {
            nextLv = "Level7";
            nextMapPos = new Vector3(1, -1.93f, 0);
        } 
        UnlockManager.currentLv = m_NextLv;
        UnlockManager.instance.SaveCurrentlv();
        container.DOLocalMove(nextMapPos, 3);
        // Only the scale tween triggers the scene load; both tweens last 3 seconds, so they finish
        // together.
        container.DOScale(1.3f, 3).OnComplete(() =>
        {
            Loading.Create(nextLv, 0);
        });
    }
}
