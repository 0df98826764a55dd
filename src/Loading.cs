using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The loading screen: it covers the old page, loads the scene and goes once the new page is ready,
/// which then runs its OnLoadingRemoved.
/// </summary>
public class Loading : MonoBehaviour
{
    private static int m_Count;

    private string m_Scene;
    private float m_Delay;

    /// <summary>True while a loading screen is up.</summary>
    public static bool isLoading
    {
        get { return m_Count > 0; }
    }

    public static void Create(string scene, float delay = 0)
    {
        GameObject go = new GameObject("Loading");
        DontDestroyOnLoad(go);
        Image cover = go.AddComponent<Image>();
        cover.color = new Color(0, 0, 0, 0);
        cover.rectTransform.sizeDelta = new Vector2(100000, 100000);
        Loading loading = go.AddComponent<Loading>();
        loading.m_Scene = scene;
        loading.m_Delay = delay;
        m_Count++;
    }

    private IEnumerator Start()
    {
        Image cover = GetComponent<Image>();
        yield return new WaitForSeconds(m_Delay);
        yield return cover.DOFade(1, 0.3f).WaitForCompletion();
        SceneManager.LoadScene(m_Scene);
        yield return null;
        BasePageManager page = FindObjectOfType<BasePageManager>();
        while (page == null || !page.isReady)
        {
            yield return null;
            page = FindObjectOfType<BasePageManager>();
        }
        yield return cover.DOFade(0, 0.3f).WaitForCompletion();
        Destroy(gameObject);
    }

    private void OnDestroy()
    {
        m_Count--;
    }
}
