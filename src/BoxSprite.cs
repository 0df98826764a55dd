/*
 * Runs a box that accepts goods in a fixed order, using a queue of type strings whose head is the
 * item it wants next. Callers fill the queue with AddGoods and test a dropped item with
 * CheckIsNeedGoods. MoveGoodsToBox then animates the item in, plays a sound for its type, destroys
 * it and lights a star. After a short pause it calls RemoveCurrentGoods, which removes the head of
 * the queue, refreshes the tip sprite and raises OnComplete once the queue empties.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class BoxSprite : MonoBehaviour
{
	public event System.Action OnComplete;
	public Sprite[] showTips;

	private List<string> goodsList = new List<string>();
	/// <summary>
	/// Set only by RemoveCurrentGoods once the queue empties; nothing here clears it again.
	/// </summary>
	private bool bCompleted;
	public bool Completed {
		get {
			return bCompleted;
		}
	}
	
	private Transform showNeedGoods;
	private Transform starContains;
	
	/// <summary>
	/// Counts goods delivered so far and picks which child of the star container lights up on the
	/// next delivery.
	/// </summary>
	private int currentIdx;
		
	private void Awake(){
		showNeedGoods = gameObject.transform.Find("Show");
		starContains = gameObject.transform.Find("Star");
	}
	
	/// <summary>
	/// 检查要放入的道具是否是当前所需道具
	/// </summary>
	/// <returns><c>true</c>, if is need goods was checked, <c>false</c> otherwise.</returns>
	/// <param name="type">Type.</param>
	public bool CheckIsNeedGoods(string type){
		// Only the head of the queue is accepted, so an item further back is rejected until the
		// ones before it are delivered; an empty queue accepts nothing.
		if (goodsList.Count > 0) {
			return type.Equals (goodsList [0]);
		}
		return false;
	}
	
	/// <summary>
	/// 增加需要的道具
	/// </summary>
	/// <param name="type">Type.</param>
	public void AddGoods(string type){
		goodsList.Add (type);
	}
	
	/// <summary>
	/// 一个道具放入盒中成功后，移除该道具
	/// </summary>
	public void RemoveCurrentGoods(){
		if (goodsList.Count > 0) {
			goodsList.RemoveAt (0);
			// Incremented only when an item was actually removed, which keeps it equal to the
			// number of delivered goods.
			currentIdx ++;
		}
		
		if (goodsList.Count == 0) {
			AudioManager.Instance.PlaySoundEffect("lv4/2", 1f);
			//盒子任务已全部完成
			bCompleted = true;
			// Stars stay visible for 0.8s after the last delivery before the whole star container
			// is hidden.
			Sequence sequence = DOTween.Sequence ();
			sequence.AppendInterval(0.8f).OnComplete(delegate() {
				starContains.gameObject.SetActive(false);
			});
			
			if (OnComplete != null) {
				OnComplete();
			}
		} else if (goodsList.Count == 2){			
			AudioManager.Instance.PlaySoundEffect("lv4/3", 1f);
		}
		
		ShowCurrentNeedGoods ();
	}
	
	/// <summary>
	/// 显示当前的需求道具
	/// </summary>
	public void ShowCurrentNeedGoods(){
		SpriteRenderer sr = showNeedGoods.gameObject.GetComponent<SpriteRenderer> ();
		if (goodsList.Count > 0) {
			string goods = goodsList [0];
			
			// Type strings must be 1-based integers, so type "3" shows showTips[2].
			sr.sprite = showTips[int.Parse(goods) - 1];
			sr.enabled = true;
			
		} else {
			sr.enabled = false;
		}
	}
	
	/// <summary>
	/// 将道具移到箱子中并销毁
	/// </summary>
	/// <param name="goods">Goods.</param>
	public void MoveGoodsToBox(Transform goods){
		goods.SetParent(gameObject.transform);
		
		Vector3 boxPosition = new Vector3 (0f,0f,0f);
		// The item rises to 2 units above the box's local origin, then drops back down to the
		// origin.
		Vector3 middlePosition = new Vector3 (boxPosition.x, boxPosition.y + 2f, boxPosition.z);
		Sequence sequence = DOTween.Sequence ();
		AudioManager.Instance.PlaySoundEffect("lv1/rotation", 1f);
		sequence.Append (goods.DOLocalMove (middlePosition, 0.5f));
		// Join makes the spin and the squash run alongside the first 0.5s move rather than after
		// it.
		sequence.Join (goods.DOLocalRotate (new Vector3(0f,0f, 360f), 0.5f, RotateMode.LocalAxisAdd));
		sequence.Join(goods.DOScale(new Vector3(0.8f, 0.5f, 1f), 0.5f));
		sequence.AppendCallback(delegate() {
			goods.GetComponent<SpriteRenderer>().sortingOrder = 19;
		});
		sequence.Append (goods.DOLocalMove (boxPosition, 0.5f));
		sequence.AppendCallback (delegate() {
			// The head is still this item here, because RemoveCurrentGoods is only called by the
			// later callback.
			string currentGoodsType = goodsList[0];
			if (string.Equals(currentGoodsType, "1") || string.Equals(currentGoodsType, "3")) {
				AudioManager.Instance.PlaySoundEffect("lv4/drop_2", 1f);
			} else if (string.Equals(currentGoodsType, "2")) {
				AudioManager.Instance.PlaySoundEffect("lv4/photo", 1f);
			} else if (string.Equals(currentGoodsType, "4")) {
				AudioManager.Instance.PlaySoundEffect("lv4/drop", 1f);
			} else if (string.Equals(currentGoodsType, "5")) {
				AudioManager.Instance.PlaySoundEffect("lv4/cup", 1f);
			}
			
			GamePageManager.gamePageInstance.PlayTogetherParticle (transform.position);
			Destroy(goods.gameObject);
			// currentIdx has not been advanced yet, so the first delivery lights star child 0 and
			// the second lights child 1.
			Transform star = starContains.GetChild(currentIdx);
			if (star) {
				star.gameObject.SetActive(true);
			}
		});

		// A 0.5s pause separates the landing effects from removing the item and updating the tip.
		sequence.AppendInterval (0.5f);
		sequence.AppendCallback (delegate() {
			RemoveCurrentGoods();
		});
	}
	
	/// <summary>
	/// 箱子抖动
	/// </summary>
	private void PlayShakingAnim(){
		Sequence sequence = DOTween.Sequence ();
		sequence.Append (transform.DOLocalRotate (new Vector3 (0, 0, -5), 0.05f));
		sequence.Append (transform.DOLocalRotate (new Vector3 (0, 0, 10), 0.1f));
		sequence.Append (transform.DOLocalRotate (new Vector3 (0, 0, -5), 0.1f));
		sequence.Append (transform.DOLocalRotate (new Vector3 (0, 0, 0), 0.05f).SetEase (Ease.OutBack));
		
		sequence.Play ();
	}
	
	public string GetCurrentNeedGoods(){
		if (goodsList.Count > 0) {
			return goodsList [0];
		}
		// Null means nothing is currently needed.
		return null;
	}
	
}
