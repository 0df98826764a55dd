/*
 * Runs the bedroom's two activities. First comes a garbage game: the box slides in and receives
 * the tags 1 to 5 in random order, and a hand hint points at the next needed item. When the box
 * completes, it slides away and the first toolbar opens. Each furniture choice then flies in a
 * sprite whose index comes from the chosen object's name, and stores that index in
 * BedroomController.recordId. The first choice per piece also queues a listener that shows that
 * piece's bench badge and checks completion once the second bar hides.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;

public class BedroomViewController : BaseView
{
	public BedroomController bedroom;
	/// <summary>
	/// Shared by every drag: it holds the sorting order of the item most recently picked up.
	/// </summary>
	int originOrder;
	public Transform goodsContains;
	public BoxSprite m_box;
	public void Init ()
	{
		// A bedroom decorated on an earlier visit opens with those choices again.
		if (BedroomController.recordId.Count > 0) {
			bedroom.ShowDecorated ();
		}
	}
	public void ChangeSofa(GameObject go)
	{
        
		// The index is the text after the name's last underscore, so "sofa_3" gives 3 and the path
		// bedroom/sofa/3.png. A non-numeric suffix makes int.Parse throw.
		int index = int.Parse (go.name.Substring (go.name.LastIndexOf ("_") + 1));
		string path = "bedroom/sofa/"+index + ".png";
        
		bedroom.ChangeFurniture (go, path, bedroom.sofa);
		BedroomController.recordId ["sofo"] = index;

		// Only the first sofa choice sets the step and queues the listener. Later choices just
		// swap the sprite.
		if (!GamePageManager.gamePageInstance.STEP_1) {
			GamePageManager.gamePageInstance.STEP_1 = true;
			BedroomPageManager.Instance.uiController.onHideSecondBarOver.AddListener (() => {
				BedroomPageManager.Instance.uiController.ShowBenchBtnOK (1);
				BedroomPageManager.Instance.CheckCompleteAll ();
			});
		}
	}
	public void ChangeWindow(GameObject go)
	{
		int index = int.Parse (go.name.Substring (go.name.LastIndexOf ("_") + 1));
		string path = "bedroom/window/"+index + ".png";
        
		bedroom.ChangeFurniture (go, path, bedroom.window);
		BedroomController.recordId ["window"] = index;

		// Same pattern as the sofa, using step 2 and badge 2.
		if (!GamePageManager.gamePageInstance.STEP_2) {
			GamePageManager.gamePageInstance.STEP_2 = true;
			BedroomPageManager.Instance.uiController.onHideSecondBarOver.AddListener (() => {
                
				BedroomPageManager.Instance.uiController.ShowBenchBtnOK (2);
				BedroomPageManager.Instance.CheckCompleteAll ();
			});
		}
	}
	public void ChangeWall(GameObject go)
	{
        
		int index = int.Parse (go.name.Substring (go.name.LastIndexOf ("_") + 1));
		string path = "bedroom/wall/"+index + ".png";

		bedroom.ChangeFurniture (go, path, bedroom.wall);
		BedroomController.recordId ["wall"] = index;

		if (!GamePageManager.gamePageInstance.STEP_3) {
			GamePageManager.gamePageInstance.STEP_3 = true;
			BedroomPageManager.Instance.uiController.onHideSecondBarOver.AddListener (() => {
				BedroomPageManager.Instance.uiController.ShowBenchBtnOK (3);
				BedroomPageManager.Instance.CheckCompleteAll ();
			});
		}
	}
	public void ChangeRug(GameObject go)
	{
		int index = int.Parse (go.name.Substring (go.name.LastIndexOf ("_") + 1));
		string path = "bedroom/rug/"+index + ".png";

		bedroom.ChangeFurniture (go, path, bedroom.rug);
		BedroomController.recordId ["rug"] = index;

		if (!GamePageManager.gamePageInstance.STEP_4) {
			GamePageManager.gamePageInstance.STEP_4 = true;
			BedroomPageManager.Instance.uiController.onHideSecondBarOver.AddListener (() => {
				BedroomPageManager.Instance.uiController.ShowBenchBtnOK (4);
				BedroomPageManager.Instance.CheckCompleteAll ();
			});
		}
	}

	public IEnumerator StartGarbageGame()
	{
		AudioManager.Instance.PlaySoundEffect ("UI/RopeSwing");
		// The box finishes sliding to local x -0.43 before the voice plays and the goods are set.
		yield return m_box.transform.DOLocalMoveX (-0.43F, 0.5f).SetEase (Ease.OutBack).WaitForCompletion();
		AudioManager.Instance.PlaySoundEffect("lv4/1");
		RandomGoodsToBox ();
		SelectOneShowHandTip();
		m_box.ShowCurrentNeedGoods ();
	}

	public void OnBegainDrag(SpriteRenderer sp)
	{
		
		originOrder = sp.sortingOrder;
		// Order 100 draws the item on top while it is dragged. Its collider stays off until
		// OnToolBack restores both.
		sp.sortingOrder = 100;
		sp.gameObject.GetComponent<BoxCollider2D>().enabled = false;
		SpriteDrag drag = sp.gameObject.GetComponent<SpriteDrag> ();
		drag.sendHoverEvent = true;
		// Removing the handler before adding it keeps a single subscription, however often the
		// item is dragged.
		drag.OnTweenBackAction -= OnToolBack;
		drag.OnTweenBackAction += OnToolBack;
		CancelInvoke ("SelectOneShowHandTip");
	}
	public void OnEndDrag(SpriteRenderer sp)
	{
		Invoke ("SelectOneShowHandTip",3);
	}
	void OnToolBack(SpriteDrag drag)
	{
		drag.gameObject.GetComponent<BoxCollider2D>().enabled = true;
		drag.gameObject.GetComponent<SpriteRenderer>().sortingOrder = originOrder;
	}
	public void OnHoveBox(SpriteCollisionTriggerTool tool)
	{
		BoxSprite box = tool.hoverCollider2D.gameObject.GetComponent<BoxSprite>();
		// An accepted item loses its drop sound and its tween-back handler and can't be dragged
		// again, so OnToolBack never restores it.
		if (box.CheckIsNeedGoods (tool.gameObject.name)) {
			tool.endDragSoundPath = null;
			tool.gameObject.GetComponent<SpriteDrag> ().OnTweenBackAction -= OnToolBack;
			tool.gameObject.GetComponent<SpriteDrag> ().canDrag = false;
			box.MoveGoodsToBox (tool.gameObject.transform);
		}
	}
	public void SelectOneShowHandTip()
	{
		if (m_box.Completed)
			return;
		string curNeedTag = m_box.GetCurrentNeedGoods ();
		if (curNeedTag == null)
			return;
		Transform go = goodsContains.Find (curNeedTag);
		if (go) {
			Vector3 startPos = go.position;
			Vector3 endPos = m_box.transform.position + Vector3.up * 1;
			// The hand moves at 5 units per second, so 10 units takes 2 s. The hint plays twice
			// and is requeued every 5 s, until the box completes, needs nothing or the item isn't
			// found.
			float during = Vector3.Distance (startPos, endPos) / 5;
			BedroomPageManager.Instance.uiController.ShowHandTip (startPos, endPos, during,2);
			Invoke ("SelectOneShowHandTip",5);
		}
	}
	public void RandomGoodsToBox()
	{
		m_box.OnComplete += CompleteGarbage;
		List<string> list = new List<string> ();
		for (int i = 1; i <= 5; i++) {
			string tag = i.ToString();
			list.Add (tag);
		}

		// Each pass takes a random remaining tag, since Range's upper bound is exclusive. As a
		// result, all five tags are added once each in shuffled order.
		for (int i = 0; i < 5; i++) {
			int idx = UnityEngine.Random.Range (0, list.Count);
			m_box.AddGoods (list[idx]);
			list.RemoveAt (idx);
		}
	}

	void CompleteGarbage()
	{
		print ("---------over--------");
		Sequence seq = DOTween.Sequence ();
		// The box slides off to local x -6 before it is hidden and the first toolbar sequence
		// starts.
		seq.Append (m_box.transform.DOLocalMoveX (-6, 0.5f).SetEase (Ease.InBack));
		seq.AppendCallback (()=>{
			m_box.gameObject.SetActive (false);
			BedroomPageManager.Instance.uiController.StartCoroutine(BedroomPageManager.Instance.uiController.ShowFirstBarUI ());
		});
	}
}
