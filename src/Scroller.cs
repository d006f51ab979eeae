/*
 * Spring-based drag scroller on one axis that moves view by the negated position. While the
 * pointer is held, filtered mouse movement sets the force so speed follows the drag. On release
 * Estimate sets a target, and otherwise a damped spring pulls the position toward it. Speed is
 * capped at maxSpeed, and on the vertical axis both the target and the position stay within
 * -scrollHeight..0. Subclasses override Estimate and IsScrolling, and Reset clears all motion.
 */
using UnityEngine;

public class Scroller: GestureComponent
{
	public enum Direction
	{
		Vertical,
		Horizontal 
	};
	
	public GameObject view;
	
	public Direction moveDir;
	
	protected float holdingTime = 0;
    protected float cameraDistanceEstimate;
	
	public float cameraForce = 0;
	public float cameraSpeed = 0;
	
	protected float cameraPosition;
	protected float cameraPositionMax;
	
	protected Vector3 mousePosition;
	
	protected float cameraMove;
	protected float moveAverage = 0;
	protected float cameraDestinatePosition;
	
	public float scrollWidth = 640f;
	
	public float scrollHeight = 1136;
	
    protected float durationMove = 0.5f;

	protected float MOUSE_POSITION_FILTER_COEFFICIENT = 1 / 2.0f;
    protected float mass = 1;
    protected float stiffness = 80;
    protected float damping = 20;

    protected float cameraScale  = 1;
	
	protected float maxSpeed = 2000;
	
	protected bool enableScroll = true;

    protected bool useSwipped = true;

    protected bool tracking = true;
	
	protected void Start()
	{ 
		base.Start();
		if (view == null) {
			view = gameObject;
		}
		// The speed cap scales with ViewsManager's height scale: 2000 units per second at scale 1.
		maxSpeed = 2000 * ViewsManager.Instance.ScaleHeight;
	}
	
	protected virtual void Update()
	{
        if (enableScroll)
        {
            base.Update();
					
            cameraForce = 0;
			
			this.tracking = true;

            if (touchState != TouchState.None)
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
                        moveAverage = 0;
                    } else if (Input.GetMouseButton(0))
                    {
                        holdingTime += Time.deltaTime; 
								
                        // The tracked point moves halfway toward the pointer each frame, which
                        // smooths jitter before the movement is measured.
                        Vector3 filteredPosition = mousePosition * (1 - MOUSE_POSITION_FILTER_COEFFICIENT) + Input.mousePosition * MOUSE_POSITION_FILTER_COEFFICIENT;
                        if (moveDir == Direction.Vertical)
                        {
                            cameraMove = (mousePosition - filteredPosition).y / cameraScale;
                        } else
                        {
                            cameraMove = (mousePosition - filteredPosition).x / cameraScale;
                        }

                        moveAverage += Mathf.Abs(cameraMove);
                        // Skipped on a zero frame time to avoid dividing by zero, so the drag adds
                        // no force that frame.
                        if (Time.deltaTime > 0)
                        {
                            cameraForce += (cameraMove / Time.deltaTime - cameraSpeed) * mass / Time.deltaTime;
                        }

                        mousePosition = filteredPosition;
                    } else if (Input.GetMouseButtonUp(0))
                    {
						// The target is set once on release, and the spring pulls toward it in
						// later frames.
						cameraDistanceEstimate = Estimate();
						if (moveDir == Direction.Vertical) {
							if (cameraDistanceEstimate < - scrollHeight) {
								cameraDistanceEstimate = - scrollHeight;
                            } else if (cameraDistanceEstimate >= 0)
                            {
							    cameraDistanceEstimate = 0;
                            }
						}

                    } else
                    {
                        // Example: 100 units from the target at speed 50 gives 100*80 - 50*20 =
                        // 7000.
                        cameraForce += (cameraDistanceEstimate - cameraPosition) * stiffness - cameraSpeed * damping;
					}
				} 
            } else
            {
                cameraForce += (cameraDistanceEstimate - cameraPosition) * stiffness - cameraSpeed * damping;
            }
				
            cameraSpeed += cameraForce * Time.deltaTime / mass;

            // The cap stops one large frame of force from throwing the list far past its end.
            cameraSpeed = Mathf.Clamp(cameraSpeed, - maxSpeed, maxSpeed);
            cameraPosition += cameraSpeed * Time.deltaTime;
				
			if (moveDir == Direction.Vertical) {
				// Only the vertical axis is bounded; a horizontal position is not limited here.
				if (cameraPosition < - scrollHeight) {
					cameraPosition = - scrollHeight;
                } else if (cameraPosition >= 0)
                {
				    cameraPosition = 0;
                }
			}
							
            if (moveDir == Direction.Vertical)
            {
              view.transform.localPosition = new Vector3(view.transform.localPosition.x, - cameraPosition, view.transform.localPosition.z);
			} else {
              view.transform.localPosition = new Vector3( - cameraPosition, view.transform.localPosition.y, view.transform.localPosition.z);
			}
		}
	}
	
	protected virtual float Estimate()
	{
        float estimate = cameraPosition;
        // A throw counts only after more than 1 unit of movement and a release before the hold
        // threshold. Then target = position + speed * 0.5, so -100 at speed -400 gives -300.
        if (moveAverage > 1 && holdingTime < k_HoldThreshold)
        {
            estimate = (cameraPosition + cameraSpeed * durationMove);
        }
			
		return estimate;
	}

    public void OnSwipped( SwipeComponent.SwipeDirection direction)
    {
    
    }
			
	public virtual bool IsScrolling{
		get {
            // More than 2 units from the target counts as still scrolling.
            return Mathf.Abs(cameraDistanceEstimate - cameraPosition) > 2; 
        }
	}

    /// <summary>
    /// Zeroes the position, force, speed and target, so the spring rests at the start until the
    /// next drag.
    /// </summary>
    public void Reset() {
        cameraPosition = 0;
        cameraForce = 0;
        cameraSpeed = 0;
        cameraDistanceEstimate = 0;
	}
}
