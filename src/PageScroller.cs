/*
 * Page-snapping horizontal scroller. A spring-damper moves a position toward a target page, and
 * that position is applied to scrollObject, negated unless it is a camera. Dragging feeds filtered
 * mouse movement into the force, and on release the speed projected over CAMERA_DURATION_MOVE
 * picks the next, previous or nearest page. With useGesture, swipes handled by OnSwiped, which
 * Start registers, step the target page instead. Setup must run before movement because it sets
 * the page width; whenever the rounded page changes, onChangedPage is called.
 */
using UnityEngine;

public class PageScroller : GestureComponent
{

    public delegate void OnChangedPage(int page);
	
	protected const float CAMERA_MASS = 1.0f;
	protected const float CAMERA_STIFFNESS = 80f;
	protected const float MOUSE_POSITION_FILTER_COEFFICIENT = 0.5f;
	
	
	public float CAMERA_DAMPING = 20f;
	public float CAMERA_MOVE_NO_CLICK = 2f;
	public float CAMERA_DURATION_MOVE = 1f;
    const float k_DesignWidth = 640f;

	protected float cameraScale;
	public float cameraForce;
		
	public int totalPage = 3;
		
	protected float cameraSpeed;
	protected float cameraPosition;
	protected float cameraPositionMax;
	protected int cameraPageTarget;
		
    public OnChangedPage onChangedPage;
		
	private int pageIndicatorFirstSpriteIndex;
	private int pageIndicatorCurrentIndex;
	public float scrollWidth = k_DesignWidth;
	
	protected Vector3 mousePosition;
		
	public GameObject scrollObject;
	public bool isCamera;
	
	private bool isInit = false;
	
	private const float NOISE_THREAHOLD = 20f;
    static public float noiseThreadHold = 30;
    private float screenWidth;
		
    private int currentPage;

	public bool useGesture;
	protected float holdingTime;
	protected float moveAccumulation;
	public bool isEnableScroll = true;
	private bool tracking = true;
	
	public bool EnableScroll {
		get{ return isEnableScroll;} 
		set{isEnableScroll = value;}
	}
	
	public bool IsScrolling{
		get{
			return moveAccumulation > NOISE_THREAHOLD;
		}
	}

	public void Awake ()
	{
	}
	
	public int PageTarget {
		get {
			return cameraPageTarget;
		}
		// Clamps into 0..totalPage-1: with 3 pages, 5 becomes 2 and -1 becomes 0.
		set {
			if (value < 0) {
				cameraPageTarget = 0;
			} else if (value > totalPage - 1) {
				cameraPageTarget = totalPage - 1;
			} else {
				cameraPageTarget = value;
			}
		}
	}
	
	public void SetPage (int page)
	{
		// SetPage can run before Start, so setup is done here first when needed.
		if (!isInit) {
			this.Setup(scrollObject, scrollWidth, totalPage, isCamera);
		}
						
		// The callback gets the requested page before clamping, and only when it differs from the
		// current target.
		if (page != PageTarget) {
			if (onChangedPage != null) {
				onChangedPage(page);
            }

		} 		
		PageTarget = page;
		pageIndicatorCurrentIndex = page;
	
		// Jumps the position straight to the page instead of springing to it.
		cameraPosition = cameraPageTarget * screenWidth;	
	
		if (isCamera) {
			scrollObject.transform.localPosition = new Vector3 (cameraPosition, scrollObject.transform.localPosition.y, scrollObject.transform.localPosition.z);
		} else {
			scrollObject.transform.localPosition = new Vector3 ( - cameraPosition, scrollObject.transform.localPosition.y, scrollObject.transform.localPosition.z);
		}
		
	}
	
	public int TotalPage {
		get {
			return totalPage;
		}
		set {
			this.totalPage = value;
			// The limit is the start of the last page, so 3 pages of width 640 allow positions
			// from 0 to 1280.
			cameraPositionMax = (totalPage - 1) * screenWidth;
		}
	}
	
	protected override void Update ()
	{
		base.Update();
        if (isEnableScroll)
        {
            cameraForce = 0;

            this.tracking = true;
            // A zero frame time is replaced by 1/30 s so that the divisions by deltaTime below
            // stay finite.
            float deltaTime = Time.deltaTime == 0 ? 1.0f / 30 : Time.deltaTime;

            if (useGesture)
            {
                // Spring toward the target page's position, minus damping on speed: 100 units
                // short at speed 0 gives a force of 100*80 = 8000.
                cameraForce += (cameraPageTarget * screenWidth - cameraPosition) * CAMERA_STIFFNESS - cameraSpeed * CAMERA_DAMPING;
            } else if (touchState != TouchState.None)
            {
                if (useCollider)
                {
                    tracking = CheckCollider();
                }

                if (tracking)
                {
                    if (Input.GetMouseButtonDown(0))
                    {
                        mousePosition = Input.mousePosition;
                        holdingTime = 0;
                        moveAccumulation = 0;

                    } else if (Input.GetMouseButton(0))
                    {
                        holdingTime += deltaTime;
                        // Each frame the tracked point moves halfway toward the pointer, which
                        // smooths jitter; dividing by cameraScale turns screen pixels into design
                        // units.
                        Vector3 tmpPosition = mousePosition * MOUSE_POSITION_FILTER_COEFFICIENT + Input.mousePosition * (1 - MOUSE_POSITION_FILTER_COEFFICIENT); 
                        float cameraMove = (mousePosition - tmpPosition).x / cameraScale;
                        // The force is chosen to bring speed to the drag speed within one frame,
                        // so the content follows the pointer.
                        cameraForce += (cameraMove / deltaTime - cameraSpeed) * CAMERA_MASS / deltaTime;
                        // The summed absolute movement feeds IsScrolling, where more than 20 units
                        // counts as a scroll.
                        moveAccumulation += Mathf.Abs(cameraMove);
                        mousePosition = tmpPosition;
                    } else if (Input.GetMouseButtonUp(0))
                    {
                        // The projected travel decides the page: with CAMERA_DURATION_MOVE 1 and
                        // page width 640, speed 800 projects 800 and steps forward one page, while
                        // speed 300 snaps to the nearest page.
                        float cameraEstimatePosition = cameraSpeed * CAMERA_DURATION_MOVE;
                        if (cameraEstimatePosition > screenWidth)
                        {
                            cameraPageTarget++;
                        } else if (cameraEstimatePosition < -screenWidth)
                        {
                            cameraPageTarget--;
                        } else
                        {
                            cameraPageTarget = Mathf.RoundToInt(cameraPosition / screenWidth);
                        }

                        cameraPageTarget = Mathf.Clamp(cameraPageTarget, 0, totalPage - 1);
                    } else
                    {
                        cameraForce += (cameraPageTarget * screenWidth - cameraPosition) * CAMERA_STIFFNESS - cameraSpeed * CAMERA_DAMPING;
                    }
                }
            } else
            {
                cameraForce += (cameraPageTarget * screenWidth - cameraPosition) * CAMERA_STIFFNESS - cameraSpeed * CAMERA_DAMPING;
            }
				
            // Speed is updated first and position then uses the new speed.
            cameraSpeed += cameraForce * deltaTime / CAMERA_MASS;
            cameraPosition += cameraSpeed * deltaTime;
				
            // Only the position is clamped to 0..cameraPositionMax; the speed is kept.
            if (cameraPosition < 0)
            {
                cameraPosition = 0;
            } else if (cameraPosition > cameraPositionMax)
            {
                cameraPosition = cameraPositionMax;
            }
				
            // A camera moves with the position, while a content object moves the opposite way to
            // show the same page.
            if (isCamera)
            {
                scrollObject.transform.localPosition = new Vector3(cameraPosition, scrollObject.transform.localPosition.y, scrollObject.transform.localPosition.z);
            } else
            {
                scrollObject.transform.localPosition = new Vector3(-cameraPosition, scrollObject.transform.localPosition.y, scrollObject.transform.localPosition.z);
            }

            // The page is rounded from the position, so the callback fires as the halfway point
            // between pages is crossed, not on arrival.
            int page = GetPageIndicatorCurrent();
            if (pageIndicatorCurrentIndex != page)
            {
                pageIndicatorCurrentIndex = page;
                if (onChangedPage != null)
                {
                    onChangedPage(pageIndicatorCurrentIndex);
                }
            }
        }
			
	}
	
	
	public int CurrentPage{
		get {
			return pageIndicatorCurrentIndex;
		}
	}
	
	void Start ()
	{
        if (!isInit)
        {
            this.Setup(scrollObject, scrollWidth, totalPage, isCamera);
        }
		this.onSwipeCallback = OnSwiped;

	}
	
	void Setup (GameObject scrollerObject, float designWidth, int totalPage, bool isCamera = false)
	{
								
		if (scrollObject == null) {
			scrollObject = gameObject;
		}
		
		
		float ratio = Screen.width / designWidth;
				
		// screenWidth always equals designWidth. Example: 640 on a 1080-wide screen gives ratio
		// 1.6875, so cameraScale turns 1.6875 screen pixels into one unit.
		screenWidth = Screen.width / ratio;
		cameraPositionMax = (totalPage - 1) * screenWidth;
		cameraScale = ratio;
		
		this.isCamera = isCamera;
		this.scrollObject = scrollObject;
		
		this.isInit = true;
		
	} 
	
	public int GetPageIndicatorCurrent ()
	{
		return Mathf.Clamp (Mathf.RoundToInt (cameraPosition / screenWidth), 0, totalPage - 1);
	}

    public int CalculatePage(float position)
    {
        return Mathf.Clamp(Mathf.RoundToInt(position / screenWidth), 0, totalPage - 1);
    }
	
	public void OnSwiped (SwipeComponent.SwipeDirection dir)
	{
		if (useGesture) {

            if (dir == SwipeComponent.SwipeDirection.Left)
            {
				if (cameraPageTarget < totalPage - 1) {
					cameraPageTarget++;
				}
            } else if (dir == SwipeComponent.SwipeDirection.Right)
            {
                // Swipes to the right stop above lockedPage + 1, so with lockedPage 1 the target
                // cannot drop below 2 by swiping; -1 leaves page 0 reachable.
                if (cameraPageTarget > 0 && cameraPageTarget > lockedPage + 1 )
                {
                    cameraPageTarget--;
                }
			}

		}
	}

    public bool IsStayAtPage(int page) {
        // Uses scrollWidth as the page width and compares the absolute position within one unit.
        return Mathf.Abs(Mathf.Abs(cameraPosition) - page * scrollWidth) <= 1;
    }

    int lockedPage = -1;

    public int LockedPage {
        get{ return lockedPage; } 
        set { lockedPage = value; }
    }
}
