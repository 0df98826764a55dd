using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A clear layer over the whole screen that takes every tap, so input is ignored while one is up.
/// The shared layer counts its Show calls and goes with the last matching Remove; a layer shown
/// with isShared false belongs to the caller, who fades its Image and destroys it.
/// </summary>
public class BlockLayer : MonoBehaviour
{
    public static class Name
    {
        public const string BlockLayer = "BlockLayer";
        public const string BlockLayer2 = "BlockLayer2";
    }

    private static BlockLayer m_Shared;
    private static int m_Count;

    /// <summary>bringToFront moves an already shown shared layer over what opened since.</summary>
    public static BlockLayer Show(string name = Name.BlockLayer, bool isShared = true, bool bringToFront = true)
    {
        if (!isShared)
        {
            return Create(name);
        }
        if (m_Shared == null)
        {
            m_Shared = Create(name);
            m_Count = 0;
        }
        else if (bringToFront)
        {
            m_Shared.transform.SetAsLastSibling();
        }
        m_Count++;
        return m_Shared;
    }

    public static void Remove(float delay = 0)
    {
        if (delay > 0)
        {
            DOTween.Sequence().AppendInterval(delay).AppendCallback(RemoveOne);
        }
        else
        {
            RemoveOne();
        }
    }

    private static void RemoveOne()
    {
        if (m_Shared == null)
        {
            return;
        }
        m_Count--;
        if (m_Count <= 0)
        {
            Destroy(m_Shared.gameObject);
            m_Shared = null;
        }
    }

    private static BlockLayer Create(string name)
    {
        GameObject go = new GameObject(name);
        Image image = go.AddComponent<Image>();
        image.color = new Color(0, 0, 0, 0);
        image.rectTransform.sizeDelta = new Vector2(100000, 100000);
        return go.AddComponent<BlockLayer>();
    }
}
