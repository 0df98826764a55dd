using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// Runs the hair stage's view-side steps: foam, rinse, drying, cutting, style and color choice, and
/// headwear. Tool components call these handlers, and completion flags plus self-removing
/// OnTweenOverAction handlers move the UI on once the dragged tool has tweened back: foam leads to
/// ShowShower, rinse to ShowHairDrier, drying to HideHairDrier. Style, color and headwear choices
/// write ModelController.recordId. The first choice of each kind also queues a listener on the UI
/// controller's onHideSecondBarOver, which marks a bench button and checks overall completion.
/// </summary>
public class HairViewController : BaseView
{
	public Particle2DSystem hairParticle;
	public SpriteRenderer headwear;

	[Header("洗发水")]
	public Transform dirty;
	public SpriteRenderer hair;
	public SpriteRenderer hairWater;
	public Particle2DSystem bubbleParticle;

	/// <summary>
	/// Foam must be added before the rinse counts as a finished wash, because FoamCleanOver checks
	/// this flag.
	/// </summary>
	private bool m_isAddFoamOver = false;
	private bool m_isFoamCleanOver = false;

	[Header("吹风机")]
	private int m_drierHoverCount = 0;
	private bool m_drierOver = false;

	[Header("发型梳子")]
	public Transform hairStyleContainer;

	private int newHairStyle = 1;
	private int hairColorIdx = 1;

    public void Init()
    {
        
    }

    public void MoveModelToRight()
    {
		transform.Find("Model").DOLocalMoveX(0.53f, 0.5f);
	}

	#region 洗发水
	/// <summary>
	/// Removing the handler before adding it keeps exactly one OnBottleBack on the drager even if
	/// foam is finished more than once.
	/// </summary>
	public void AddFoamOver(FoamTool tool)
	{
		print("AddFoamOver");

		GamePageManager.gamePageInstance.PlayFullScreenSmallParticle(hairWater.transform.position);

		if (tool.draggingTip)
		{
			tool.draggingTip.gameObject.SetActive(false);
		}
		dirty.gameObject.SetActive(false);
		m_isAddFoamOver = true;

		tool.drager.OnTweenOverAction -= OnBottleBack;
		tool.drager.OnTweenOverAction += OnBottleBack;
	}

	/// <summary>
	/// Unsubscribes itself, so the shower is shown only once for each subscription.
	/// </summary>
	void OnBottleBack(UGUIDrag drag)
    {
		drag.OnTweenOverAction -= OnBottleBack;
		HairPageManager.Instance.uiController.ShowShower();
	}

	public void OnStartBubbleHand()
	{
		bubbleParticle.Play();
	}
	public void OnEndBubbleHand()
	{
		bubbleParticle.Stop(false);
	}

	/// <summary>
	/// Fades the hair water back in over 1s. The flag is set just above, so the check really
	/// depends on m_isAddFoamOver: rinsing before foaming never hooks OnShowerBack.
	/// </summary>
	public void FoamCleanOver(FoamCleanTool tool)
	{
		print("FoamCleanOver");

		hairWater.DOFade(1f, 1f);
		m_isFoamCleanOver = true;

		if (m_isFoamCleanOver && m_isAddFoamOver)
		{
			GamePageManager.gamePageInstance.PlayFullScreenSmallParticle(hairWater.transform.position);

			tool.drager.OnTweenOverAction -= OnShowerBack;
			tool.drager.OnTweenOverAction += OnShowerBack;
			if (tool.draggingTip)
			{
				tool.draggingTip.gameObject.SetActive(false);
			}
		}
	}

	void OnShowerBack(UGUIDrag drag)
    {
		if (m_isFoamCleanOver)
		{
			HairPageManager.Instance.uiController.ShowHairDrier();
		}
	}
	#endregion

	#region 吹风机
	/// <summary>
	/// Each call lowers alpha by 0.01, so a count of 25 gives alpha 0.75 and 100 gives 0. The 101st
	/// call runs the finishing branch, and m_drierOver keeps it to one run.
	/// </summary>
	public void OnHoverHairWaterDrier(CollisionTriggerTool tool)
	{
		m_drierHoverCount++;
		if (m_drierHoverCount > 100)
		{
			if (!m_drierOver)
			{
				hairWater.color = new Color(1, 1, 1, 0);
				// Disabling the collider stops further hover calls from this target.
				tool.currentCollider.enabled = false;
				GamePageManager.gamePageInstance.PlayFullScreenSmallParticle(hairWater.transform.position);
				m_drierOver = true;

				tool.drager.OnTweenOverAction -= OnDrierToolBack;
				tool.drager.OnTweenOverAction += OnDrierToolBack;
				if (tool.draggingTip)
				{
					tool.draggingTip.gameObject.SetActive(false);
				}

				GamePageManager.gamePageInstance.PlayFullScreenSmallParticle(tool.currentCollider.transform.position);
			}
		}
		else
		{
			hairWater.color = new Color(1, 1, 1, 1f - m_drierHoverCount / 100f);
		}
	}

	void OnDrierToolBack(UGUIDrag drag)
	{
		drag.OnTweenOverAction -= OnDrierToolBack;

		if (m_drierOver)
		{
			HairPageManager.Instance.uiController.HideHairDrier();
		}
	}
	#endregion

	#region 发型
	/// <summary>
	/// Cutting animation. The tool moves onto the collider in 0.2s, then swaps child 0 and child 1
	/// four times at 0.2s steps, about 1.8s in total. It then re-enables dragging, sends the tool
	/// back and opens second-bar content 0. dragTarget needs at least two children.
	/// </summary>
	public void OnHoverHairStyle(CollisionTriggerTool tool)
	{
		if (tool.draggingTip)
		{
			tool.draggingTip.SetActive(false);
		}

		var styleTf = tool.currentCollider.transform;
		BlockLayer.Show("BlockLayer2");
		tool.SetDragEnable(false);
		var dragTF = tool.drager.dragTarget;

		Sequence sequence = DOTween.Sequence();
		sequence.Append(dragTF.DOMove(styleTf.position, 0.2f));
		//move over
		for (int i = 0; i < 4; i++)
        {
			// Every callback captures the same dragTF, so the loop only adds the same open/close
			// pair four times.
			sequence.AppendCallback(() => {
				dragTF.GetChild(0).gameObject.SetActive(false);
				dragTF.GetChild(1).gameObject.SetActive(true);
				AudioManager.Instance.PlaySoundEffect("Effect/scissors01",1,0);
			});

			//mid state
			sequence.AppendInterval(0.2f);
			sequence.AppendCallback(() => {
				dragTF.GetChild(0).gameObject.SetActive(true);
				dragTF.GetChild(1).gameObject.SetActive(false);
				AudioManager.Instance.PlaySoundEffect("Effect/scissors02",1,0);
			});
			sequence.AppendInterval(0.2f);
		}

		sequence.AppendCallback(()=>
		{
			BlockLayer.Remove();
			tool.SetDragEnable(true);
			tool.drager.BackPosition();
			HairPageManager.Instance.uiController.ShowSecondBarByIdx(0);
		});
	}

	/// <summary>
	/// The number after the last underscore of the clicked object's name is the style, so "style_3"
	/// gives 3. A name without a numeric suffix makes int.Parse throw. A new style resets the color
	/// to 1.
	/// </summary>
	public void OnSelectHairStyle(GameObject go)
    {
		int hairStyle = int.Parse(go.name.Substring(go.name.LastIndexOf("_") + 1));
		newHairStyle = hairStyle;
		if (hairStyle > 0)
		{ 
            hairColorIdx = 1; 
			ChangeHair(newHairStyle, hairColorIdx);
			GamePageManager.gamePageInstance.PlayGeneralRandomSound();
            if (!GamePageManager.gamePageInstance.STEP_1)
            {
				GamePageManager.gamePageInstance.STEP_1 = true;
				// This listener runs when the next HideSecondBar finishes, and HideSecondBar then
				// removes it.
				HairPageManager.Instance.uiController.onHideSecondBarOver.AddListener(() => {
					HairPageManager.Instance.uiController.ShowBenchBtnOK(1);
					HairPageManager.Instance.CheckCompleteAll();
				});
			}
		}
    }

	/// <summary>
	/// Records the ids and shows container child hairId-1, then loads its sprite from a path built
	/// from both ids; style 2 with color 3 gives hairdesign/hair/2/3.png. The other styles are
	/// hidden only in the callback passed to LoadSpriteAndReplace.
	/// </summary>
	void ChangeHair(int hairId, int colorId)
    {
		var hairs = hairStyleContainer.GetChild(hairId - 1);
		if (hairs != null)
        {
			ModelController.recordId["hairstyle"] = hairId;
			ModelController.recordId["haircolor"] = colorId;

			hairParticle.Play();
			AudioManager.Instance.PlaySoundEffect("Effect/little_success",1,0);
			hairs.gameObject.SetActive(true);
			if (hairId > 0)
			{
				SpriteRenderer sprR = hairs.GetComponent<SpriteRenderer>();
				string resPath = $"hairdesign/hair/{hairId}/{colorId}.png";
				StartCoroutine(LoadSpriteAndReplace(resPath, sprR, (Texture2D obj) =>
				{
					for (int i = 0; i < hairStyleContainer.childCount; i++)
					{
						if (i != hairId - 1)
						{
							hairStyleContainer.GetChild(i).gameObject.SetActive(false);
						}
					}
				}));
			}
		}
	}

	#region 梳子
	/// <summary>
	/// Coloring: the tool moves onto the collider, the dye sound loops while the tool rocks between
	/// +30 and -30 degrees four times, then the sound stops, the tool returns and second-bar
	/// content 2 opens.
	/// </summary>
	public void OnHoverHairStyleColor(CollisionTriggerTool tool)
	{
		if (tool.draggingTip)
		{
			tool.draggingTip.SetActive(false);
		}

		var styleTf = tool.currentCollider.transform;
		BlockLayer.Show("BlockLayer2");
		tool.SetDragEnable(false);
		var dragTF = tool.drager.dragTarget;

		Sequence sequence = DOTween.Sequence();
		sequence.Append(dragTF.DOMove(styleTf.position, 0.2f));
		AudioManager.Instance.PlayMusic("Effect/hair_dye",1,true,false);
		//move over
		for (int i = 0; i < 4; i++)
		{
			sequence.Append(dragTF.DOLocalRotate(new Vector3(0, 0, 30), 0.2f));
			sequence.Append(dragTF.DOLocalRotate(new Vector3(0, 0, -30), 0.2f));
		}

		sequence.AppendCallback(() =>
		{
			AudioManager.Instance.StopMusicByPath("Effect/hair_dye");
			BlockLayer.Remove();
			tool.SetDragEnable(true);
			tool.drager.BackPosition();
			HairPageManager.Instance.uiController.ShowSecondBarByIdx(2);
		});
	}

	public void OnSelectHairColor(GameObject go)
    {
		// Same name-suffix parsing as the style; the current style is kept and only the color
		// changes.
		int idx = int.Parse(go.name.Substring(go.name.LastIndexOf("_") + 1));
		if (idx > 0)
		{
			hairColorIdx = idx;
			ChangeHair(newHairStyle, hairColorIdx);
			GamePageManager.gamePageInstance.PlayGeneralRandomSound();
			if (!GamePageManager.gamePageInstance.STEP_2)
			{
				GamePageManager.gamePageInstance.STEP_2 = true;
				HairPageManager.Instance.uiController.onHideSecondBarOver.AddListener(() => {
					HairPageManager.Instance.uiController.ShowBenchBtnOK(2);
					HairPageManager.Instance.CheckCompleteAll();
				});
			}
		}

	}
	#endregion
	#endregion

	#region 装饰品
	public void ChangeHeadWear(GameObject go)
	{
		// The suffix serves as both file name and id, so "wear_4" loads hairdesign/bracelet/4.png
		// and records bracelet 4. The object is shown at once, before the load coroutine has
		// finished.
		string name = go.name.Substring(go.name.LastIndexOf("_") + 1);
		string resPath = $"hairdesign/bracelet/{name}.png";
		StartCoroutine(LoadSpriteAndReplace(resPath, headwear, null));
		headwear.gameObject.SetActive(true);
		ModelController.recordId["bracelet"] = int.Parse(name);

		if (!GamePageManager.gamePageInstance.STEP_3)
		{
			GamePageManager.gamePageInstance.STEP_3 = true;
			HairPageManager.Instance.uiController.onHideSecondBarOver.AddListener(() => {
				HairPageManager.Instance.uiController.ShowBenchBtnOK(3);
				HairPageManager.Instance.CheckCompleteAll();
			});
		}
	}
	#endregion
}
