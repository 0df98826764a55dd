/*
 * Animates a perfume bottle with DOTween. Awake fills in any unset references and defaults from
 * the scene hierarchy and records the cap's resting position. CapOn and CapOff jump the cap
 * between that resting position and capOffPos. PouringWater tilts the bottle while a tinted
 * particle stream and a pouring sound run. Awake must run before the other methods, because they
 * rely on capOnPos and waterParticle.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using DG.Tweening;

public class BottleTool : MonoBehaviour 
{
    public RectTransform cap;     // 瓶盖
    public ParticleSystem waterParticle;  // 水汽特效
    public Vector3  capOffPos;  // 瓶盖的位置
    /// <summary>
    /// Recorded in Awake from the cap's local position at startup, and used as the target of CapOn.
    /// </summary>
    private Vector3 capOnPos;   // 瓶盖的位置

    public int bottoleID;  // 瓶子的ID


    private int BottoleID
    {
        get{ return bottoleID;}
        set{ bottoleID = value;}
    }
    private void Awake()
    {
        if (!cap)
        {
            // When no cap is assigned, the parent must have a child named "cap" that is a
            // RectTransform, or the next line fails on null.
            cap = transform.parent.Find("cap") as RectTransform;
        }

        capOnPos = cap.transform.localPosition;

        // A zero vector counts as unset, so a cap-off position at the exact origin cannot be
        // configured.
        if (capOffPos == Vector3.zero)
        {
            capOffPos = new Vector3(51, -25, 0);
        }

        // An ID of 0 counts as unset and is taken from the parent's name instead: a parent named
        // "3" gives 3, and a non-numeric name makes int.Parse throw.
        if (bottoleID == 0)
        {
            bottoleID = int.Parse(transform.parent.name);
        }

        if (!waterParticle)
        {
            waterParticle = transform.Find("magicwater").GetComponent<ParticleSystem>();
        }
        
    }


    /// <summary>
    /// 盖上瓶盖
    /// </summary>
    public void CapOn()
    {
        if (cap)
        {
            // Kills any running cap tween first, so a quick open then close does not leave two
            // jumps fighting over the position.
            cap.DOKill();

            cap.DOLocalJump(capOnPos, 50, 1, 0.5f).OnComplete(()=>{

                AudioManager.Instance.PlaySoundEffect("Effect/Perfume/bottle_close",1,0);
            
            });
        }
    }

    /// <summary>
    /// 打开瓶盖
    /// </summary>
    public void CapOff()
    {
        if (cap)
        {
            cap.DOKill();
            // Opening is quicker than closing (0.3 s against 0.5 s), and its sound plays only once
            // the cap lands.
            cap.DOLocalJump(capOffPos, 50, 1, 0.3f).OnComplete(()=>{

                AudioManager.Instance.PlaySoundEffect("Effect/Perfume/jar",1,0);

            });
        }
    }

    /// <summary>
    /// 倾倒液体
    /// </summary>
    /// <param name="color">颜色</param>
    public void PouringWater(Color32 color)
    {
        ParticleSystem.MainModule main = waterParticle.main;

        // Scales each byte channel to the 0–1 range, so 255 becomes 1.0 and 128 becomes about
        // 0.502.
        main.startColor = new Color(color.r / 255f, color.g / 255f, color.b / 255f, color.a / 255f);
        
        Sequence seq = DOTween.Sequence();

        // Tilts 0.3 s, pours 0.8 s, then turns back upright over 0.3 s, about 1.4 s in total.
        seq.Append(transform.DOLocalRotate(new Vector3(0, 0, 80), 0.3f));
        seq.AppendCallback(() =>
            {
                waterParticle.Play();

                // The pour sound is started as looping music, so it keeps going until it is
                // stopped by the same path after the 0.8 s interval.
                AudioManager.Instance.PlayMusic("Effect/Perfume/pouring",1,true,false);

            });
        seq.AppendInterval(0.8f);
        seq.AppendCallback(() =>
            {
                waterParticle.Stop();

                AudioManager.Instance.StopMusicByPath("Effect/Perfume/pouring");
            });
        
        seq.Append(transform.DOLocalRotate(new Vector3(0, 0, 0), 0.3f));
    }
    
}
