/*
 * Lays a ring of items out on an ellipse and turns it with horizontal drags, adding momentum and
 * an optional snap to the nearest item slot once the touch is released. Init builds one child slot
 * per item, holding a default placeholder, a content root and an accessory root. reloadEllipse
 * spaces the slot angles evenly and asks ellipseItemAtIndex for each item's content. Drag turns
 * the shared angle array directly, while SelectEllipseItem and a release queue a spring that
 * LateUpdate steps each frame while nothing is pressed. Moves go through EllipseMoveUpdate to
 * UpdateEllipseItem, and the focus callbacks read the front item back from item 0's angle.
 */
using UnityEngine;

public class UIEllipseScroll : IgnoreTimeScale
{
	/// <summary>
	/// Returns the content object for an index; resusableItem is the content already parked under
	/// that slot, or null, and returning null shows the default placeholder instead.
	/// </summary>
	public delegate UnityEngine.GameObject EllipseItemAtIndex(UIEllipseScroll ellipseScroll, int index, Transform resusableItem);
	public delegate UnityEngine.Vector3 EllipseItemScaleAtIndex(UIEllipseScroll ellipseScroll, int index);
	public delegate void DidSelectEllipseItem(UIEllipseScroll ellipseScroll, int index);
	public delegate void DidFocusEllipseItem(UIEllipseScroll ellipseScroll, int index);
	public delegate void WillFocusEllipseItem(UIEllipseScroll ellipseScroll, int index);
	public delegate void DidLoseFocusEllipseItem(UIEllipseScroll ellipseScroll, int index);
	public delegate void OnEllipseItemAtIndex(UIEllipseScroll ellipseScroll, int index);
	public delegate void DidScrollEnd(UIEllipseScroll ellipseScroll, int index);
	
	/// <summary>
	/// reloadEllipse does nothing past Init unless ellipseDefaultItem, ellipseItemAtIndex and
	/// ellipseItemScaleAtIndex are all set.
	/// </summary>
	public EllipseItemAtIndex ellipseItemAtIndex;
	public EllipseItemScaleAtIndex ellipseItemScaleAtIndex;
	public DidSelectEllipseItem didSelectEllipseItem;
	public DidFocusEllipseItem didFocusEllipseItem;
	public DidScrollEnd didScrollEnd;
	public WillFocusEllipseItem willFocusEllipseItem;
	public DidLoseFocusEllipseItem didLoseFocusEllipseItem;
	public OnEllipseItemAtIndex didHoldEllipseItem;
	
	public GameObject ellipseDefaultItem;
	public int numberOfItems;
	/// <summary>
	/// Angle in degrees of item 0 after a reload, and the angle treated as the front when finding
	/// focus and snap stops.
	/// </summary>
	public float firstItemAngleOffset;

	public bool isSnapItem;
	public bool scrollToFirstSelectedItem;

	public float ellipseWidth;
	public float ellipseHeight;
	
	public BoxCollider touchBound;
	/// <summary>
	/// Taken from touchBound's x scale in Start; a drag across this width turns the ring a full 360
	/// degrees.
	/// </summary>
	private float touchWidth;
	
	/// <summary>
	/// Each item's local z is zRange times the sine of its angle.
	/// </summary>
	public float zRange;

	private enum UIEllipseScrollSpringDirection
	{
		SpringLeft = -1,
		SpringRight = 1
	}
	
	private enum UIEllipseScrollSpringState
	{
		SpringStart,
		SpringDoing,
		SpringEnd
	}
	
	/// <summary>
	/// A spring stops once within this fraction of its total angle, e.g. a 90 degree spring ends
	/// within 0.18 degrees.
	/// </summary>
	private const float SPRING_THRESHOLD_MIN_WEIGHT = 0.002f;
	private const string TAG_ITEM_ROOT = "ItemRoot";
	private const string TAG_ITEM_DEFAULT = "ItemDefault";
	private const string TAG_ITEM_CONTENT_ROOT = "ItemContentRoot";
	private const string TAG_ITEM_CONTENT = "ItemContent";
	private const string TAG_ITEM_ACCESSORY_ROOT = "ItemAccessoryRoot";
	private const string TAG_ITEM_ACCESSORY = "ItemAccessory";
	
	private const string TAG_ITEM_MONSTER = "Monster";
	
	private bool mForcedEndSpring = false;
	private bool mPressed = false;
	/// <summary>
	/// Sign of the last drag; picks which way snapping rounds an exact half-slot position.
	/// </summary>
	private UIEllipseScrollSpringDirection mSpringDirection = UIEllipseScrollSpringDirection.SpringRight;
	private UIEllipseScrollSpringState mSpringState = UIEllipseScrollSpringState.SpringEnd;
	private Vector2 mDeltaDragFactor = Vector2.zero;
	private float mSpringAngleTotal = 0;
	private float mSpringAngle = 0;
	/// <summary>
	/// Only computed while zero, so the value from the first spring is kept for later springs.
	/// </summary>
	private float mSpringThreshold = 0;
	/// <summary>
	/// Keeps didFocus to one call per spring; set when the spring nears or reaches its end, cleared
	/// by drags and selections.
	/// </summary>
	private bool mIsSendFocusEvent = false;
	
	/// <summary>
	/// -1 means no item has focus, as while dragging.
	/// </summary>
	private int mCurrentFocusItemIndex = -1;
	
	/// <summary>
	/// Current angle in degrees of each item, indexed like the child slots.
	/// </summary>
	private float[] mItemAngles;
	
	public float scaleNear = 1f;
	public float scaleFar = 0.5f;

	/// <summary>
	/// momentumAmount scales how much each drag adds to momentum; momentumAngle scales how far that
	/// momentum carries the ring past the release point.
	/// </summary>
	public float momentumAmount = 35;
	public float momentumAngle = 2.5f;

	private Vector2 mMomentum = Vector2.zero;
	/// <summary>
	/// Once the spring is within this many degrees of its end, didFocus fires early.
	/// </summary>
	private float mSpringThresholdFocus = 8f;

	public int getCurrentFocusItemIndex()
	{
		return mCurrentFocusItemIndex;
	}

	/// <summary>
	/// Returns the content already under the slot at index, or null if it has none; the slot must
	/// exist, since GetChild is indexed directly.
	/// </summary>
	public Transform dequeReusableEllipseItemAtIndex(int index)
	{
		Transform itemBg = transform.GetChild(index);
		Transform itemRoot = itemBg.FindChild(TAG_ITEM_CONTENT_ROOT);
		
		return itemRoot.FindChild(TAG_ITEM_CONTENT);
	}
	
	/// <summary>
	/// Rebuilds the slots first when bInit is true, then resets every angle to even spacing from
	/// firstItemAngleOffset, refreshes each item's content and fires didFocus. For 4 items and an
	/// offset of 90, the angles are 90, 180, 270 and 360.
	/// </summary>
	public void reloadEllipse(bool bInit)
	{
		if (bInit)
		{
			Init();
		}
		
		if (ellipseDefaultItem == null || ellipseItemAtIndex == null || ellipseItemScaleAtIndex == null)
		{
			return;
		}
		
		if (numberOfItems == 0)
		{
			return;
		}
		
		mSpringState = UIEllipseScrollSpringState.SpringEnd;
		float itemAngleOffset = 360f / numberOfItems;
		
		for (int itemIndex = 0; itemIndex < numberOfItems; ++itemIndex)
		{
			mItemAngles[itemIndex] = firstItemAngleOffset + itemAngleOffset * itemIndex;
			UpdateEllipseItem(itemIndex, true);
		}
		
		_DidFocusEllipseItem();
	}
	
	/// <summary>
	/// Fires didSelect and, when scrollToFirstSelectedItem is set, starts a spring that brings the
	/// chosen item to firstItemAngleOffset.
	/// </summary>
	public void SelectEllipseItem(int index, bool bIgnoreFarItem = true)
	{
		if (didSelectEllipseItem != null)
			didSelectEllipseItem(this, index);
		
		if (scrollToFirstSelectedItem)
		{
			float curFacingAngle = mItemAngles[index];
			mSpringAngleTotal = firstItemAngleOffset - curFacingAngle;
			// Reduces the gap to a whole-degree remainder and wraps values of 180 or more
			// backwards, e.g. an item at 0 with offset 270 gives 270, wrapped to -90.
			mSpringAngleTotal = (int)(mSpringAngleTotal) % 360;
			if (mSpringAngleTotal >= 180f)
				mSpringAngleTotal -= 360f;
			
			if (Mathf.Abs(mSpringAngleTotal) > 0)
			{
				if (mSpringThreshold == 0)
					mSpringThreshold = Mathf.Abs(mSpringAngleTotal * SPRING_THRESHOLD_MIN_WEIGHT);
				mSpringAngle = 0;
				mSpringState = UIEllipseScrollSpringState.SpringDoing;
				
				mIsSendFocusEvent = false;
				if (mCurrentFocusItemIndex != -1)
				{
					LostFocusEllipseItem();
				}
			}
		}
	}
	
	/// <summary>
	/// A press stops momentum and any spring so the ring follows the finger, and BasedOnDelta keeps
	/// a press that turns into a drag from counting as a click. A release after a spring was cut
	/// short restarts it from SpringStart so the ring settles again.
	/// </summary>
	public void Press(bool pressed)
	{
		if (enabled && NGUITools.GetActive(gameObject))
		{
			mPressed = pressed;
			
			if (pressed == true)
			{
				UICamera.currentTouch.clickNotification = UICamera.ClickNotification.BasedOnDelta;
				
				mMomentum = Vector2.zero;
				DisableSpring();
			}
			else if (mForcedEndSpring == true)
			{
				mForcedEndSpring = false;
				mSpringState = UIEllipseScrollSpringState.SpringStart;
			}
		}
	}
	
	/// <summary>
	/// Only horizontal movement turns the ring. delta.x becomes a fraction of touchWidth and then
	/// degrees: with touchWidth 400, a 20 pixel drag turns every item by 18 degrees.
	/// </summary>
	public void Drag(Vector2 delta)
	{
		if (enabled && NGUITools.GetActive(gameObject) && delta.x != 0)
		{
			if (mCurrentFocusItemIndex != -1)
			{
				LostFocusEllipseItem();
			}
			
			mDeltaDragFactor.x = delta.x / touchWidth;
			float deltaAngle = mDeltaDragFactor.x * 360f;
			EllipseMoveUpdate(deltaAngle);
			
			// Adds 0.67 of the drag fraction times momentumAmount/100; with the default 35 and a
			// 0.05 fraction that adds about 0.0117.
			mMomentum = Vector3.Lerp(mMomentum, mMomentum + mDeltaDragFactor * (0.01f * momentumAmount), 0.67f);
			
			mSpringDirection = (delta.x > 0 ? UIEllipseScrollSpringDirection.SpringRight : UIEllipseScrollSpringDirection.SpringLeft);
			// Queues a spring for after release; LateUpdate skips the state machine while mPressed
			// is true.
			mSpringState = UIEllipseScrollSpringState.SpringStart;
			mIsSendFocusEvent = false;
			
			_WillFocusEllipseItem();
		}
	}
	
	//*************************************************
	// Action
	
	public void OnHoldEllipseItem(int index)
	{
		if (didHoldEllipseItem != null)
			didHoldEllipseItem(this, index);
	}
	
	//*************************************************
	// Private method
	
	private void Init()
	{
		// Clears any old slots, then creates numberOfItems slots in child order so that child
		// index equals item index. Each slot gets a placeholder copy wired to this scroller for
		// press, drag, hold and click.
		for (int itemIndex = 0; itemIndex < transform.childCount; ++itemIndex)
		{
			Destroy(transform.GetChild(itemIndex).gameObject);
		}
		// Destroy only takes effect at frame end, so detaching here lets the new slots start at
		// child index 0.
		transform.DetachChildren();
		
		if (numberOfItems == 0)
		{
			return;
		}
		
		mItemAngles = new float[numberOfItems];
		for (int itemIndex = 0; itemIndex < numberOfItems; ++itemIndex)
		{
			GameObject itemRootGo = new GameObject(TAG_ITEM_ROOT);
			itemRootGo.transform.parent = transform;
			itemRootGo.transform.localScale = Vector3.one;

			GameObject itemDefaultGo = Instantiate(ellipseDefaultItem) as GameObject;
			itemDefaultGo.name = TAG_ITEM_DEFAULT;
			itemDefaultGo.transform.parent = itemRootGo.transform;
			itemDefaultGo.transform.localPosition = Vector3.zero;
			itemDefaultGo.transform.localScale = Vector3.one;

			// NOTE: add widget collider for touch hiting detection (without this, default item won't intercept touch event)
			NGUITools.AddWidgetCollider(itemDefaultGo);

			UIEllipseScrollAction itemDefaultAction = itemDefaultGo.AddComponent<UIEllipseScrollAction>();
			itemDefaultAction.ellipseScroller = this;
			
			OnHoldDetection onHold = itemDefaultGo.AddComponent<OnHoldDetection>();

			// Copies the loop variable so each lambda keeps its own index.
			int index = itemIndex;
			onHold.onHold =  (obj)=>
			{
				OnHoldEllipseItem(index);
			};

			onHold.onClick = (obj)=>
			{
				SelectEllipseItem(index);
			};
			
			GameObject itemContentRootGo = new GameObject(TAG_ITEM_CONTENT_ROOT);
			itemContentRootGo.transform.parent = itemRootGo.transform;
			itemContentRootGo.transform.localPosition = Vector3.zero;
			itemContentRootGo.transform.localScale = Vector3.one;
			
			GameObject itemAccessoryRootGo = new GameObject(TAG_ITEM_ACCESSORY_ROOT);
			itemAccessoryRootGo.transform.parent = itemRootGo.transform;
			itemAccessoryRootGo.transform.localPosition = Vector3.zero;
			itemAccessoryRootGo.transform.localScale = Vector3.one;
		}
	}
	
	/// <summary>
	/// Places slot index on the ellipse from its angle, taking x from the cosine over half the
	/// width and y and z from the sine. Layout and tint run only when depth changed or bRefreshItem
	/// is set, and a refresh also asks ellipseItemAtIndex for content.
	/// </summary>
	public void UpdateEllipseItem(int index,  bool bRefreshItem = true)
	{
		Transform itemBg = transform.GetChild(index);
		float angle = Mathf.Deg2Rad * mItemAngles[index];
		float zVal = zRange * Mathf.Sin(angle);
		float originZVal = itemBg.localPosition.z;

		if (originZVal != zVal || bRefreshItem)
		{
			float posX = ellipseWidth / 2 * Mathf.Cos(angle);
			float posY =  ellipseHeight / 2 * Mathf.Sin(angle);

			itemBg.localPosition = new Vector3(posX, posY, zVal);

			// Lower items are nearer and larger: with height 200, posY -100 gives 1 (scaleNear),
			// posY 100 gives 0 (scaleFar), and posY 0 gives 0.75 with the defaults.
			float scaleDest = (ellipseHeight/2 - posY) / ellipseHeight;
			scaleDest = Mathf.Lerp(scaleFar, scaleNear, scaleDest);
			itemBg.localScale = Vector3.one * scaleDest;
			
			Transform itemRoot = itemBg.FindChild(TAG_ITEM_CONTENT_ROOT);
			UIWidget[] widgets = itemRoot.GetComponentsInChildren<UIWidget>();
			if (widgets != null)
			{
				foreach (UIWidget widget in widgets)
				{
					scaleDest = Mathf.Clamp(scaleDest * scaleDest, 0.2f, 1f);
					Color grayColor = new Color(scaleDest, scaleDest, scaleDest, 1);

					widget.color = grayColor;
				}
			}
		}
		
		if (bRefreshItem)
		{
			// Existing content is offered back to the callback so it can be reused rather than
			// rebuilt.
			Transform resusableItem = dequeReusableEllipseItemAtIndex(index);

			bool bEllipseItemCached = (resusableItem!=null);
			GameObject itemContent = ellipseItemAtIndex(this, index, resusableItem);
			
			// The placeholder shows only when the callback returns no content.
			itemBg.FindChild(TAG_ITEM_DEFAULT).gameObject.SetActive(itemContent == null);
			
			Transform itemRoot = itemBg.FindChild(TAG_ITEM_CONTENT_ROOT);

			if (itemContent != null)
			{
				itemContent.name = TAG_ITEM_CONTENT;
				itemContent.transform.parent = itemRoot.gameObject.transform;
				itemContent.transform.localPosition = Vector3.zero;
				itemContent.transform.localScale = ellipseItemScaleAtIndex(this, index);
				itemContent.SetActive(true);
				
				// Collider and input components are added only when the slot held no content
				// before this call.
				if (!bEllipseItemCached)
				{
					// NOTE: add widget collider for touch hiting detection (without this, item won't intercept touch event)
					NGUITools.AddWidgetCollider(itemContent);

					UIEllipseScrollAction itemContentAction = itemContent.AddComponent<UIEllipseScrollAction>();
					itemContentAction.ellipseScroller = this;
					
					OnHoldDetection onHold = itemContent.AddComponent<OnHoldDetection>();

					int itemIndex = index;
					onHold.onHold =  (obj)=>
					{
						OnHoldEllipseItem(itemIndex);
					};

					onHold.onClick = (obj)=>
					{
						SelectEllipseItem(itemIndex);
					};
				}
			}
			else if (resusableItem != null)
			{
				// With no content, the old content is hidden but kept so it can be offered again.
				resusableItem.gameObject.SetActive(false);
			}
		}
		
		if (originZVal != zVal || bRefreshItem)
		{
			// The tint is the slot's final scale to the fourth power, clamped to 0.2..1; e.g.
			// scale 0.75 gives about 0.32.
			float scaleDest = itemBg.localScale.x * itemBg.localScale.x;
			scaleDest = Mathf.Clamp (scaleDest * scaleDest, 0.2f, 1f);

			Transform itemRoot = itemBg.FindChild(TAG_ITEM_CONTENT_ROOT);

			UIWidget[] widgets = itemRoot.GetComponentsInChildren<UIWidget>();
			if (widgets != null)
			{
				foreach (UIWidget widget in widgets)
				{
					Color grayColor = new Color(scaleDest, scaleDest, scaleDest, 1);

					widget.color = grayColor;
				}
			}
		}
	}
	
	//*************************************************
	// Accessory
	
	public void AddAccessoryAtIndex(GameObject accessory, int index, Vector3 localPosition, Vector3 localScale)
	{
		// The accessory root sits beside the content root, so content refreshes leave accessories
		// alone while they still move and scale with the slot.
		Transform itemBg = transform.GetChild(index);
		Transform itemAccessoryRoot = itemBg.FindChild(TAG_ITEM_ACCESSORY_ROOT);
		
		accessory.name = TAG_ITEM_ACCESSORY;
		accessory.transform.parent = itemAccessoryRoot;
		accessory.transform.localPosition = localPosition;
		accessory.transform.localScale = localScale;
	}
	
	public void RemoveAccessoriesAtIndex(int index)
	{
		// Destroys every accessory under the slot; Destroy is deferred, so they stay children
		// until the frame ends.
		Transform itemBg = transform.GetChild(index);
		Transform itemAccessoryRoot = itemBg.FindChild(TAG_ITEM_ACCESSORY_ROOT);
		
		foreach(Transform itemAccessory in itemAccessoryRoot)
		{
			Destroy(itemAccessory.gameObject);
		}
	}
	
	void Awake()
	{
		// Builds and loads the ring before any Start runs.
		reloadEllipse(true);
	}
	
	void Start()
	{
		touchWidth = touchBound.transform.localScale.x;
		mSpringState = UIEllipseScrollSpringState.SpringEnd;
	}
	
	/// <summary>
	/// Steps the spring state machine while not pressed and decays momentum every frame, using the
	/// base class's real-time delta.
	/// </summary>
	void LateUpdate()
	{
		if (!Application.isPlaying)
		{
			return;
		}

		float delta = UpdateRealTimeDelta();

		if (!mPressed)
		{
			switch(mSpringState)
			{
			case UIEllipseScrollSpringState.SpringStart:
				// SpringStart projects item 0's rest angle from momentum, optionally snaps it to a
				// slot, and stores the gap as the spring's total. E.g. 6 items, offset 0, rest
				// angle 100: location 1.667 rounds to 2, so the ring springs to 120.
				float idlingAngle = mItemAngles[0];
				idlingAngle += mMomentum.x * touchWidth * momentumAngle;
				
				float springEndAngle = idlingAngle;
				if (isSnapItem)
				{
					float idlingIndexLocation = (idlingAngle - firstItemAngleOffset) / (360f / numberOfItems);
					// Direction matters only at exact half slots: 1.5 goes to 2 after a rightward
					// drag and to 1 after a leftward one.
					int snapItemStop = mSpringDirection == UIEllipseScrollSpringDirection.SpringRight ? Mathf.FloorToInt(idlingIndexLocation+0.5f) : Mathf.CeilToInt(idlingIndexLocation-0.5f);
					springEndAngle = firstItemAngleOffset + snapItemStop * 360f / numberOfItems;
				}
				
				mSpringAngleTotal = springEndAngle - mItemAngles[0];
				
				if (mSpringThreshold == 0)
					mSpringThreshold = Mathf.Abs(mSpringAngleTotal * SPRING_THRESHOLD_MIN_WEIGHT);
				mSpringAngle = 0;
				
				mSpringState = UIEllipseScrollSpringState.SpringDoing;
				break;
			case UIEllipseScrollSpringState.SpringDoing:
				// SpringDoing eases toward the total with strength 5, turning the ring by each
				// step's difference; once within mSpringThreshold it jumps to the exact end, fires
				// didFocus if not yet sent, and reports the scroll end.
				if (mSpringThreshold < Mathf.Abs(mSpringAngle - mSpringAngleTotal))
				{
					float newVal = NGUIMath.SpringLerp(mSpringAngle, mSpringAngleTotal, 5f, delta);
					EllipseMoveUpdate(newVal - mSpringAngle);
					mSpringAngle = newVal;
					
					_WillFocusEllipseItem();
					
					if (mIsSendFocusEvent == false && mSpringThresholdFocus >= Mathf.Abs(mSpringAngle - mSpringAngleTotal))
					{
						// NOTE: because of reach threshold, so move this code ahead
						mIsSendFocusEvent = true;
						
						_DidFocusEllipseItem();
					}
				}
				else
				{
					EllipseMoveUpdate(mSpringAngleTotal - mSpringAngle);
					
					mSpringAngleTotal = 0;
					mSpringAngle = 0;
					mSpringState = UIEllipseScrollSpringState.SpringEnd;

					if (mIsSendFocusEvent == false)
					{
						mIsSendFocusEvent = true;
						
						_DidFocusEllipseItem();
					}
					
					ScrollDidEnd();
				}
				break;
			}
		}
		
		// Momentum decays with strength 9 and is zeroed once its magnitude falls to 0.001 or less.
		if (mMomentum.magnitude > 0.001f)
		{
			NGUIMath.SpringDampen(ref mMomentum, 9f, delta);
		}
		else
		{
			mMomentum = Vector2.zero;
		}
	}
	
	/// <summary>
	/// Records an interrupted spring so that Press(false) can restart it.
	/// </summary>
	private void DisableSpring()
	{
		if (mSpringState == UIEllipseScrollSpringState.SpringDoing)
			mForcedEndSpring = true;
		mSpringState = UIEllipseScrollSpringState.SpringEnd;
		mMomentum = Vector2.zero;
	}
	
	/// <summary>
	/// Turns every item by deltaAngle and lays them out again without refreshing content; angles
	/// beyond 360 in magnitude are wrapped by remainder.
	/// </summary>
	private void EllipseMoveUpdate(float deltaAngle)
	{
		for (int itemIndex = 0; itemIndex < numberOfItems; itemIndex++)
		{
			float angle = mItemAngles[itemIndex] + deltaAngle;
			
			if (Mathf.Abs(angle) > 360.0f)
				angle = (int)(angle) % 360;
			
			mItemAngles[itemIndex] = angle;
			UpdateEllipseItem(itemIndex, false);
		}
	}
	
	/// <summary>
	/// Finds the front item from item 0's angle alone: normalize to 0..360, subtract
	/// firstItemAngleOffset, round to the nearest slot, then count backwards. E.g. 4 items, offset
	/// 90, item 0 at 180: 90 degrees is slot 1, giving index 3, whose angle 450 sits at the front.
	/// </summary>
	private int CurrentFocusEllipseItemIndex()
	{
		float curFacingAngle = mItemAngles[0];
		
		float angleFacingFront = (int)(curFacingAngle) % 360;
		
		if (angleFacingFront < 0f)
		{
			angleFacingFront += 360f;
		}
		angleFacingFront -= firstItemAngleOffset;
		if (angleFacingFront < 0f)
		{
			angleFacingFront += 360f;
		}
		
		int itemAngleInterval = 360 / numberOfItems;
		int itemIndex = (int)(angleFacingFront + itemAngleInterval / 2) / itemAngleInterval;
		return (numberOfItems - itemIndex) % numberOfItems;
	}
	
	/// <summary>
	/// Stores the front index as focused and reports it to didScrollEnd.
	/// </summary>
	private void ScrollDidEnd()
	{
		mCurrentFocusItemIndex = CurrentFocusEllipseItemIndex();
		
		if (didScrollEnd != null)
			didScrollEnd(this, mCurrentFocusItemIndex);
	}
	
	#region Focus event
	
	/// <summary>
	/// Reports the item nearest the front while moving, without storing it as focused.
	/// </summary>
	private void _WillFocusEllipseItem()
	{
		int currentFocusItemIndex = CurrentFocusEllipseItemIndex();
		
		if (willFocusEllipseItem != null)
			willFocusEllipseItem(this, currentFocusItemIndex);
	}
	
	private void _DidFocusEllipseItem()
	{
		mCurrentFocusItemIndex = CurrentFocusEllipseItemIndex();
		
		if (didFocusEllipseItem != null)
			didFocusEllipseItem(this, mCurrentFocusItemIndex);
	}
	
	/// <summary>
	/// Focus is cleared only when a didLoseFocus handler is set; without one the index stays as it
	/// was.
	/// </summary>
	private void LostFocusEllipseItem()
	{
		if (mCurrentFocusItemIndex != -1 && didLoseFocusEllipseItem != null)
		{
			didLoseFocusEllipseItem(this, mCurrentFocusItemIndex);
			mCurrentFocusItemIndex = -1;
		}
	}
	#endregion
}
