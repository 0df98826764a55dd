using System;
using DG.Tweening;
using Torbedex.Util;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A playable page: the level steps, the black layer, the level lock, the page's particles and
/// sounds, and the handlers of the map, home and store buttons.
/// </summary>
public class GamePageManager : BasePageManager
{
    /// <summary>The live page.</summary>
    public static GamePageManager gamePageInstance;

    [HideInInspector]
    public bool STEP_1, STEP_2, STEP_3, STEP_4, STEP_5;

    [Header("Page")]
    public Image blackLayer;
    public Particle2DSystem togetherParticle;
    public Particle2DSystem fullScreenSmallParticle;
    public Particle2DSystem fullScreenParticle;
    public Particle2DSystem levelFinishParticle;

    private int m_SoundRandCount;
    private Action m_OnLevelUnlocked;

    protected override void OnEnable()
    {
        base.OnEnable();
        gamePageInstance = this;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        EventDispatcher.RemoveEventListener(GameManager.EVENT_UNLOCK_LEVEL, OnSceneUnlocked);
    }

    /// <summary>True covers the page with the black layer; false fades it out.</summary>
    public void ShowBlackLayer(bool show)
    {
        if (blackLayer == null)
        {
            return;
        }
        blackLayer.DOKill();
        if (show)
        {
            blackLayer.gameObject.SetActive(true);
            blackLayer.color = Color.black;
        }
        else
        {
            blackLayer.DOFade(0, 0.5f).OnComplete(() =>
            {
                blackLayer.gameObject.SetActive(false);
            });
        }
    }

    /// <summary>
    /// Runs onUnlocked when the level ("LevelN") may be played; otherwise opens the shop and runs
    /// it once the levels are bought.
    /// </summary>
    public void ShowSceneLock(string level, Action onUnlocked)
    {
        int lv = int.Parse(level.Substring("Level".Length));
        if (UnlockManager.instance.CanPlayLevel(lv))
        {
            onUnlocked();
            return;
        }
        m_OnLevelUnlocked = onUnlocked;
        EventDispatcher.AddEventListener(GameManager.EVENT_UNLOCK_LEVEL, OnSceneUnlocked);
        IapPopUp.ShowShop(IapPopUp.IapShopType.Full_Level);
    }

    private void OnSceneUnlocked()
    {
        EventDispatcher.RemoveEventListener(GameManager.EVENT_UNLOCK_LEVEL, OnSceneUnlocked);
        Action onUnlocked = m_OnLevelUnlocked;
        m_OnLevelUnlocked = null;
        if (onUnlocked != null)
        {
            onUnlocked();
        }
    }

    public void PlayTogetherParticle(Vector3 pos)
    {
        PlayParticleAt(togetherParticle, pos);
    }

    public void PlayFullScreenSmallParticle(Vector3 pos)
    {
        PlayParticleAt(fullScreenSmallParticle, pos);
    }

    /// <summary>With playSound the success sound goes with it.</summary>
    public void PlayFullScreenParticle(bool playSound)
    {
        if (fullScreenParticle != null)
        {
            fullScreenParticle.Play();
        }
        if (playSound)
        {
            AudioManager.Instance.PlaySoundEffect("Effect/little_success", 1f, 0f);
        }
    }

    public void PlayLevelFinishParticle()
    {
        if (levelFinishParticle != null)
        {
            levelFinishParticle.Play();
        }
    }

    private void PlayParticleAt(Particle2DSystem particle, Vector3 pos)
    {
        if (particle != null)
        {
            particle.transform.position = pos;
            particle.Play();
        }
    }

    public void PlayClickIconsSound()
    {
        AudioManager.Instance.PlaySoundEffect("UI/button_common", 1f, 0f);
    }

    /// <summary>
    /// A random word of praise on the first call after ResetSoundRandCount, then on every third.
    /// </summary>
    public void PlayGeneralRandomSound()
    {
        if (m_SoundRandCount % 3 == 0)
        {
            AudioManager.Instance.PlaySoundEffect("General/" + UnityEngine.Random.Range(1, 6), 1f, 0f);
        }
        m_SoundRandCount++;
    }

    public void ResetSoundRandCount()
    {
        m_SoundRandCount = 0;
    }

    public void OnClickMap()
    {
        Loading.Create("MapPage");
    }

    public void OnClickHome()
    {
        Loading.Create("HomePage");
    }

    public void OnClickStore()
    {
        IapPopUp.ShowShop(IapPopUp.IapShopType.Full_Version);
    }
}
