/*
 * Shows the bedroom's four furniture pieces (sofa, window, wall, rug) and swaps their sprites. The
 * static recordId map keeps the chosen index for each piece. ShowDecorated reapplies those choices
 * by loading each path straight into its renderer. ChangeFurniture instead animates a separate
 * flysprite into place before replacing the target's sprite. Awake has to run before either one,
 * because it binds the renderer fields from named children.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class BedroomController : BaseView
{
	public SpriteRenderer flysprite;
	public SpriteRenderer sofa;
	public SpriteRenderer window;
	public SpriteRenderer wall;
	public SpriteRenderer rug;
	/// <summary>
	/// Keyed "sofo", "window", "wall" and "rug". Because it is static, it outlives this component
	/// and the object that holds it.
	/// </summary>
	public static Dictionary<string,int> recordId = new Dictionary<string, int>();
	public void Awake()
	{
		flysprite = transform.Find("flysprite").GetComponent<SpriteRenderer> ();
		sofa = transform.Find("sofa").GetComponent<SpriteRenderer> ();
		window = transform.Find("window").GetComponent<SpriteRenderer> ();
		wall = transform.Find("wall").GetComponent<SpriteRenderer> ();
		rug = transform.Find("rug").GetComponent<SpriteRenderer> ();

	}
	void Start()
	{
	}
	/// <summary>
	/// A missing key is written back as 1 before use. For example, a map holding only wall 3 gives
	/// sofa 1, window 1, wall 3 and rug 1, and afterwards all four keys are present.
	/// </summary>
	public void ShowDecorated()
	{
		if (!recordId.ContainsKey ("sofo")) {
			recordId ["sofo"] = 1;
		}
		ChangeSofa (recordId ["sofo"]);

		if (!recordId.ContainsKey ("window")) {
			recordId ["window"] = 1;
		}
		ChangeWindow (recordId ["window"]);

		if (!recordId.ContainsKey ("wall")) {
			recordId ["wall"] = 1;
		}
		ChangeWall (recordId ["wall"]);
		if(!recordId.ContainsKey("rug")){
			recordId["rug"] = 1;
		}
		ChangeRug (recordId ["rug"]);

	}
	public void ChangeSofa(int index)
	{
		// The index becomes the file name, so index 2 gives "bedroom/sofa/2.png".
		string path = "bedroom/sofa/"+index + ".png";
		StartCoroutine (LoadSpriteAndReplace (path, sofa));
	}
	public void ChangeWindow(int index)
	{
		string path = "bedroom/window/"+index + ".png";
		StartCoroutine (LoadSpriteAndReplace (path, window));
	}
	public void ChangeWall(int index)
	{
		string path = "bedroom/wall/"+index + ".png";
		StartCoroutine (LoadSpriteAndReplace (path, wall));
	}
	public void ChangeRug(int index)
	{
		string path = "bedroom/rug/"+index + ".png";
		StartCoroutine (LoadSpriteAndReplace (path, rug));
	}

	public void ChangeFurniture(GameObject go,string url,SpriteRenderer sr)
	{
		// The flying sprite and the final sprite are both built from the texture handed to this
		// callback. The sequence scales flysprite from 0 to 1 while moving it from go to sr, both
		// over 0.5 s.
		StartCoroutine (LoadTexture (url, (t) => {

			Object.DestroyImmediate (flysprite.sprite);
			flysprite.sprite = Sprite.Create (t,new Rect (0,0,t.width,t.height),Vector2.one * 0.5f,100);
			flysprite.transform.localScale = Vector3.zero;
			flysprite.transform.position = go.transform.position;
			flysprite.gameObject.SetActive(true);
			var sq = DOTween.Sequence();
			sq.Append(flysprite.transform.DOScale(1,0.5f));
			sq.Join(flysprite.transform.DOMove(sr.transform.position,0.5f));
			sq.AppendCallback(()=>{
				// The target's old texture and sprite are destroyed before the new sprite is
				// assigned, and only then is the flying copy hidden.
				Object.DestroyImmediate(sr.sprite.texture);
				Object.DestroyImmediate(sr.sprite);
				sr.sprite = Sprite.Create (t,new Rect (0,0,t.width,t.height),Vector2.one * 0.5f,100);
				flysprite.gameObject.SetActive(false);
				sr.gameObject.SetActive(true);

				GamePageManager.gamePageInstance.PlayGeneralRandomSound();
				GamePageManager.gamePageInstance.PlayTogetherParticle(sr.transform.position);
			});
		}));
	}
}
