/*
 * Runs an eye-makeup popup where the player paints on a render-texture canvas, places draggable
 * gem sprites, and swaps the eyelash and upper-shadow sprites. Tool palettes are RectTransforms
 * that ShowSecondBar moves one at a time into secondContent. Which palette is parented there
 * decides whether Update sends mouse drawing to the painter and whether the colliders under
 * eyeContainer are enabled. Each tool handler sets isDone and reveals the finish button, and
 * OnClose passes eyeContainer to the makeup page's view controller only when isDone is set.
 * Palettes that are not shown are parked as inactive children of this popup.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class MakeupEyeShadowPopupController : BasePopUp
{
	[Space]
	public Transform eyeContainer;

	public RectTransform secondContent;

	public RectTransform colorIcons;

	public RectTransform eyelashIcons;

	public RectTransform tagIcons;

	public RectTransform shadingTopIcons;

	public RenderTexturePainter eyePaint;

	public SpriteRenderer eyelash;

	public SpriteRenderer shadingTop;

	public RectTransform closeBtn;

	public Particle2DSystem particle;

	/// <summary>
	/// Guards ShowFinishButton: while it is false, every tool use re-runs the yes/no scale swap.
	/// </summary>
	private bool m_bFinish = false;
	/// <summary>
	/// Marks the area where gems may sit; the drag callbacks test each gem's corners against it on
	/// DecorateRangeLayer.
	/// </summary>
	public Collider2D rangeCollider;
	
	/// <summary>
	/// Counts every gem ever added and is never decremented when gems are destroyed or cleared, so
	/// each new z keeps decreasing.
	/// </summary>
	private int decorateIdx = 0;
	
	/// <summary>
	/// Set by any tool handler; OnClose pushes the eye style back only when it is true.
	/// </summary>
	private bool isDone = false;
	
	private Color32[] penColors = new Color32[]
	{
		new Color32(0xD0, 0x00, 0x60, 0xFF),
		new Color32(0xFF, 0x23, 0x85, 0xFF),
		new Color32(0xFF, 0x5C, 0x22, 0xFF),
		new Color32(0x8F, 0x21, 0xFF, 0xFF),
		new Color32(0xFF, 0x4D, 0x23, 0xFF),
		new Color32(0xFF, 0xA5, 0x22, 0xFF),
		new Color32(0x70, 0xFF, 0x28, 0xFF),
		new Color32(0xFF, 0x10, 0xA0, 0xFF),
		new Color32(0x00, 0xA8, 0xFF, 0xFF),
		new Color32(0xFF, 0x23, 0x43, 0xFF)
	};
	
	private void Awake()
	{
		// Click sounds are attached to all four palettes up front, before any palette is shown.
		SetToolIconsClickSound(colorIcons);
		SetToolIconsClickSound(eyelashIcons);
		SetToolIconsClickSound(tagIcons);
		SetToolIconsClickSound(shadingTopIcons);
	}

	protected override void OnUnlockContents()
	{
		UnlockToolIcons(colorIcons);
		UnlockToolIcons(eyelashIcons);
		UnlockToolIcons(tagIcons);
		UnlockToolIcons(shadingTopIcons);
	}

	protected override void OnStart()
	{
		base.OnStart();
		
		// Paint mode is set before Init, so the canvas starts in colourful-line mode, the same
		// mode the -1 button selects.
		this.eyePaint.paintType = RenderTexturePainter.PaintType.DrawColorfulLine;
		this.eyePaint.Init();
		this.eyePaint.canvasMat.SetFloat("_BlendSrc", 1f);

		GamePageManager.gamePageInstance.ResetSoundRandCount();
	}
	
	protected override void OnShow()
	{
		base.OnShow();
		
		// The colour palette opens first, so painting is live and the eye colliders are off from
		// the start.
		ShowSecondBar(colorIcons);
	}

	/// <summary>
	/// Scrolls content right by half the parent's width, clamped so x never goes above 0. For
	/// example, with a parent 400 wide and x at -100: -100+200 is 100, which clamps to 0. DOKill
	/// stops a running scroll first so two tweens don't fight.
	/// </summary>
	public void TurnLeft(RectTransform content)
	{
		float cx = (content.parent as RectTransform).sizeDelta.x;
		content.DOKill();

		float temp = content.anchoredPosition.x + cx / 2;
		if(temp > 0)
		{
			temp = 0;
		}
		
		content.DOAnchorPosX(temp, 0.5f);
	}

	/// <summary>
	/// Scrolls left by half the parent's width, clamped at parent width minus content width so the
	/// right edge stays flush. For example, with content 1000, parent 400 and x at -500: the target
	/// is -700, the floor is -600, so the result is -600.
	/// </summary>
	public void TurnRight(RectTransform content)
	{
		float cx = (content.parent as RectTransform).sizeDelta.x;
		content.DOKill();

		float temp = content.anchoredPosition.x - cx / 2;
		if(temp < -content.sizeDelta.x + cx)
		{
			temp = -content.sizeDelta.x + cx;
		}

		content.DOAnchorPosX(temp, 0.5f);
	}

	public void ShowSecondBar(RectTransform bar)
	{
		// Asking for the palette already shown does nothing, so its slide-in tween and the hand
		// tip are not restarted.
		if (secondContent.childCount > 0
		    && bar == secondContent.GetChild(0) as RectTransform)
		{
			return;
		}

		this.ClearSecondBarContent();

		bar.gameObject.SetActive(true);
		bar.SetParent(secondContent);
		bar.localScale = Vector3.one;
		// The bar starts 30% of its width to the right and tweens to 0 with OutBack overshoot
		// after 0.1 s. secondContent is resized to the bar's width and reset to 0, so the TurnLeft
		// and TurnRight clamps use the new width.
		bar.anchoredPosition = new Vector2(bar.sizeDelta.x * 0.3f, 0);
		secondContent.sizeDelta = new Vector2(bar.sizeDelta.x, secondContent.sizeDelta.y);
		secondContent.anchoredPosition = Vector2.zero;
		
		bar.DOKill();
		bar.DOAnchorPosX(0f, 1f).SetDelay(0.1f).SetEase(Ease.OutBack);

		// Colliders under eyeContainer, inactive ones included, are off only while the colour
		// palette is shown and on for every other palette.
		if (bar == colorIcons)
		{
			foreach (var collider2D in eyeContainer.GetComponentsInChildren<Collider2D>(true))
			{
				collider2D.enabled = false;
			}

			// handTip moves by (50,90) over 0.85 s four times and then destroys itself; switching
			// to any other palette destroys it at once. A destroyed Unity object tests false, so
			// both checks skip it afterwards.
			if (handTip)
			{
				handTip.gameObject.SetActive(true);
				handTip.DOAnchorPos(handTip.anchoredPosition + new Vector2(50, 90), 0.85f)
					.SetLoops(4).OnComplete(() =>
					{
						GameObject.Destroy(handTip.gameObject);
					});
			}
		}
		else
		{
			foreach (var collider2D in eyeContainer.GetComponentsInChildren<Collider2D>(true))
			{
				collider2D.enabled = true;
			}

			if (handTip)
			{
				GameObject.Destroy(handTip.gameObject);
			}
		}
	}

	private void ClearSecondBarContent()
	{
		if (secondContent.childCount > 0)
		{
			RectTransform child = secondContent.GetChild(0) as RectTransform;
			// The previous palette is reparented to the popup, moved far off-screen and
			// deactivated, so ShowSecondBar can bring it back later.
			child.SetParent(transform);
			child.anchoredPosition = new Vector2(2000f, 2000f);
			child.gameObject.SetActive(false);
		}
	}
	
	private void ShowFinishButton()
	{
		if (!m_bFinish)
		{
			var yes_Obj = closeBtn.Find("yes");
			var no_Obj = closeBtn.Find("no");
		
			// Both children must exist: yes scales up to 1 over 0.2 s and no hides instantly.
			if (yes_Obj && no_Obj)
			{
				yes_Obj.DOScale(1, 0.2f);
				no_Obj.DOScale(0, 0f);
			}
		}
	}
	
	void Update()
	{
		// Painting is forwarded only while no purchase popup exists and the colour palette is
		// shown. Holding the button draws every frame, and the release frame ends the stroke.
		if (IapPopUp.Instance == null
			&& secondContent.childCount > 0
			&& secondContent.GetChild(0) == colorIcons)
		{
			if (Input.GetMouseButton(0))
			{
				eyePaint.Drawing(Input.mousePosition, null);
			}
			else if (Input.GetMouseButtonUp(0))
			{
				eyePaint.EndDraw();
			}
		}
	}
	
	public void ChangeColor(GameObject go)
	{
		isDone = true;
		ShowFinishButton();
		
		// Buttons are named with a trailing "_N"; N picks the tool: -1 gives the colourful line, 0
		// clears the canvas, and 1 to 10 index penColors as N-1, so any N above 10 or below -1
		// throws.
		string tmp = go.name.Substring(go.name.LastIndexOf("_") + 1);
		
		if (tmp == "-1")
		{
			this.eyePaint.paintType = RenderTexturePainter.PaintType.DrawColorfulLine;
		}
		else if (tmp == "0")
		{
			//Clear
			this.eyePaint.ClearCanvas();
		}
		else
		{
			this.eyePaint.paintType = RenderTexturePainter.PaintType.DrawLine;
			this.eyePaint.penColor = penColors[int.Parse(tmp) - 1];
		}
	}
	
	public void AddDiamod(GameObject go)
	{
		isDone = true;
		ShowFinishButton();
		
		Transform decorateContainer = this.eyeContainer.Find("Diamods");
		int idx = int.Parse(go.name.Substring(go.name.LastIndexOf("_") + 1));

		// Any number below 1 clears every gem. Destroy is deferred to the end of the frame, so
		// indexing over the live children is not disturbed.
		if (idx < 1)
		{
			for (int i = 0; i < decorateContainer.childCount; i++)
			{
				GameObject.Destroy(decorateContainer.GetChild(i).gameObject);
			}
			return;
		}
		
		//最多顯示20個
		if (decorateContainer.childCount < 20)
		{
			
			GamePageManager.gamePageInstance.PlayGeneralRandomSound();
			
			Image iconImage = go.transform.Find("Icon").GetComponent<Image>();

			// Each gem is a world-space sprite named after the button's Icon sprite, placed at a
			// fixed local point in Diamods on the UI layer with sorting order 5.
			GameObject newInstance = new GameObject(iconImage.sprite.name);
			newInstance.transform.parent = decorateContainer;
			//设置位置
			// Each new gem gets a z 0.01 nearer the camera than the last (the third gem sits at
			// -0.03), so later gems draw and get picked on top.
			decorateIdx += 1;
			float z = -decorateIdx * 0.01f;

			newInstance.transform.localPosition = new Vector3(-0.12f, 0.98f, z);
			newInstance.transform.localScale = Vector3.one;
			newInstance.layer = LayerMask.NameToLayer("UI");
			
			SpriteRenderer spriteRenderer = newInstance.AddComponent<SpriteRenderer>();
			spriteRenderer.sprite = iconImage.sprite;
			spriteRenderer.sortingLayerName = "UI";
			spriteRenderer.sortingOrder = 5;
			
			// A trigger collider gives SpriteDrag's UI-layer raycasts a shape to hit.
			BoxCollider2D collider = newInstance.AddComponent<BoxCollider2D>();
			collider.isTrigger = true;
			
			SpriteDrag drager = newInstance.AddComponent<SpriteDrag>();
			drager.dragRayCastMask = 1 << LayerMask.NameToLayer("UI");
			drager.dropRayCastMask = 1 << LayerMask.NameToLayer("UI");
			drager.dragCheckUGUI = false;
			drager.dragOffsetZ = -1;
			drager.isDragOriginPoint = true;
			drager.dragOffset = new Vector2(-0.25f, 0.25f);
			drager.OnEndDragAction += (obj) =>
			{
				obj.transform.localScale = Vector3.one;
				
				// Four corner points, 0.0325 either side in x and 0.037 in y around the gem's
				// centre; all four must land on rangeCollider, or the gem is removed.
				Vector3[] checkRanges = 
				{
					obj.transform.position + new Vector3(0.0325f, 0.037f),
					obj.transform.position + new Vector3(-0.0325f, 0.037f),
					obj.transform.position + new Vector3(0.0325f, -0.037f),
					obj.transform.position + new Vector3(-0.0325f, -0.037f),
				};


				foreach (var range in checkRanges)
				{
					// The first corner that misses stops the check and starts the shrink; every
					// collider found before it is logged by name.
					bool isTarget = false;
					
					Collider2D[] hitColliders = Physics2D.OverlapPointAll(range, 1 << LayerMask.NameToLayer("DecorateRangeLayer"));
					foreach (var collider2D in hitColliders)
					{
						print(collider2D.name);
						if (collider2D == this.rangeCollider)
						{
							isTarget = true;
							break;
						}
					}
	
					if (!isTarget)
					{
						Transform temp = obj.transform;
						// The gem shrinks away and is destroyed when the tween completes.
						temp.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack).OnComplete(() =>
						                   {
							                   Destroy(temp.gameObject);
										   });
						
						break;
					}
				}
				
			};
			drager.OnDragAction += (obj) =>
			{
				// The same corner test runs on each drag update. A corner inside resets the scale
				// to 1, and the first corner outside sets the wobble and stops, so later corners
				// never undo it.
				Vector3[] checkRanges = 
				{
					obj.transform.position + new Vector3(0.0325f, 0.037f),
					obj.transform.position + new Vector3(-0.0325f, 0.037f),
					obj.transform.position + new Vector3(0.0325f, -0.037f),
					obj.transform.position + new Vector3(-0.0325f, -0.037f),
				};


				foreach (var range in checkRanges)
				{

					Collider2D[] hitColliders = Physics2D.OverlapPointAll(range, 1 << LayerMask.NameToLayer("DecorateRangeLayer"));
					
					bool isTarget = false;
					foreach (var collider2D in hitColliders)
					{
						if (collider2D == this.rangeCollider)
						{
							isTarget = true;
							break;
						}
					}
					
					if (!isTarget)
					{
						// While any corner is outside the range, scale wobbles around 1 by
						// sin(frameCount)*0.1 each frame to warn the player.
						float num = Mathf.Sin(Time.frameCount) * 0.1f;
						drager.transform.localScale = new Vector3(1 + num, 1 + num, 1);
						break;
					}
					else
					{
						obj.transform.localScale = Vector3.one;
					}
				}
				
			};
			
			PlayParticle(newInstance.transform.position);
		}
		else
		{
			AudioManager.Instance.PlaySoundEffect("UI/Error", 1f, 0.2f);
		}
	}

	public void ChangeEyeLash(GameObject go)
	{
		isDone = true;
		ShowFinishButton();
		
		// A number above 0 loads eyelash/N.png into the eyelash sprite through a coroutine, and
		// the lashes are activated right after the load starts; 0 or below hides them.
		int index = int.Parse(go.name.Substring(go.name.LastIndexOf("_") + 1));
		
		if (index > 0)
		{
			string path = "makeup/eyeshadowdesign/eyelash/" + index + ".png";
			StartCoroutine(LoadSpriteAndReplace(path, this.eyelash, null));
			
			GamePageManager.gamePageInstance.PlayGeneralRandomSound();
			PlayParticle(eyelash.transform.position);
			eyelash.gameObject.SetActive(true);
		}
		else
		{
			eyelash.gameObject.SetActive(false);
		}
	}
	
	public void ChangeShadingTop(GameObject go)
	{
		isDone = true;
		ShowFinishButton();
		
		// Same number scheme as ChangeEyeLash, but it loads from the eyeshadow folder and
		// activates shadingTop before starting the load.
		int index = int.Parse(go.name.Substring(go.name.LastIndexOf("_") + 1));
		
		if (index > 0)
		{
			shadingTop.gameObject.SetActive(true);
			
			string path = "makeup/eyeshadowdesign/eyeshadow/" + index + ".png";
			StartCoroutine(LoadSpriteAndReplace(path, shadingTop, null));

			GamePageManager.gamePageInstance.PlayGeneralRandomSound();
			PlayParticle(shadingTop.transform.position);
		}
		else
		{
			shadingTop.gameObject.SetActive(false);
		}
	}
	
	protected override void OnClose()
	{
		base.OnClose();
		// Resets the random sound count and pushes the edited eyeContainer to the page's view only
		// if some tool was used.
		if (this.isDone)
		{
			GamePageManager.gamePageInstance.ResetSoundRandCount();
			MakeupPageManager.Instance.viewController.RefreshEyeStyle(eyeContainer);
		}
	}


	private void PlayParticle(Vector3 pos)
	{
		// particle is optional; without it, the effect is skipped.
		if (particle != null)
		{
			particle.transform.position = pos;
			particle.Play();
		}
	}
}
