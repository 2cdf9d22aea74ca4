/*
 * Makes a horizontal ScrollRect settle on one child after a drag. A child counts as centred when
 * its local x plus the content's local x is zero. When a drag ends, the drag direction picks the
 * nearest child on the matching side that is more than minSnapDistance away, and the nearest child
 * of all is used if there is none. Update first winds down the scroll rect's deceleration over
 * half a second so inertia fades, and then eases the content toward the chosen child. The
 * deceleration rate is restored whenever a new drag begins.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ScrollRectSnapper : MonoBehaviour, IDragHandler, IEventSystemHandler, IBeginDragHandler, IEndDragHandler
{
    public float snapSpeed = 7f;
    /// <summary>
    /// When false, the ScrollRect's inertia is turned off, and snapping starts as soon as the
    /// pointer is released.
    /// </summary>
    public bool compensateForInertia = true;
    public float minSnapDistance = 60f;
    private ScrollRect mScrollRect;
    private bool mDragging;
    private GameObject mSnappingObject;
    private float mInitialDecelerationRate;
    private float mDragDirection;

    /// <summary>
    /// Lets other scripts read the current target or force a different one.
    /// </summary>
    public GameObject snappedObject
    {
        set
        {
            mSnappingObject = value;
        }

        get
        {
            return mSnappingObject;
        }
    }


    void Awake()
    {
        mScrollRect = GetComponent<ScrollRect>();
        mInitialDecelerationRate = mScrollRect.decelerationRate;
        if (!compensateForInertia) mScrollRect.inertia = false;
        mSnappingObject = FindSnapObject();
    }

    public void OnDrag(PointerEventData eventData)
    {
        // Drag has started and is until the pointer release
        mDragging = true;
        mScrollRect.decelerationRate = mInitialDecelerationRate;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        mDragging = true;
        mScrollRect.decelerationRate = mInitialDecelerationRate;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (mDragging)
        {
            // Mathf.Sign returns 1 for zero, so a release with no horizontal movement counts as a
            // drag to the right.
            mDragDirection = Mathf.Sign(eventData.position.x - eventData.pressPosition.x);
            // The sign is flipped: a drag to the right (+1) looks for a child whose offset is
            // negative and more than 60 units away.
            mSnappingObject = FindSnapObject(-mDragDirection);
        }

        mDragging = false;
    }

    void Update()
    {
        if (!mDragging && mSnappingObject != null)
        {
            if (mScrollRect.decelerationRate > 0f && compensateForInertia)
            {
                // The rate falls by twice its starting value per second, so it reaches zero in 0.5
                // s. When it reaches zero, the target is chosen again from where inertia left the
                // content.
                mScrollRect.decelerationRate -= Time.deltaTime * mInitialDecelerationRate * 2f;
                
                if (mScrollRect.decelerationRate < 0f)
                {
                    mScrollRect.decelerationRate = 0f;
                    mSnappingObject = FindSnapObject(-mDragDirection);
                }
            }
            else
            {
                // This is how far the target is from the centre; it is zero when the content
                // offset cancels the child's offset.
                var distance = Mathf.Abs(mSnappingObject.transform.localPosition.x + mScrollRect.content.localPosition.x);
                var deltaTime = Time.deltaTime;
                
                // dial in snapping at the end
                if (distance < 0.01f)
                {
                    mDragging = false;
                    // The final step uses deltaTime = 1/snapSpeed, so distance × deltaTime ×
                    // snapSpeed equals the whole remaining gap and the content lands exactly on
                    // the target.
                    deltaTime = 1f / snapSpeed;
                }

                var sign = Mathf.Sign(mSnappingObject.transform.localPosition.x + mScrollRect.content.localPosition.x);
                // Each frame covers a share of the remaining gap, distance × deltaTime ×
                // snapSpeed. Example: at 60 fps with snapSpeed 7, each frame covers about 11.7% of
                // it, so the motion eases out.
                mScrollRect.content.localPosition = mScrollRect.content.localPosition + Vector3.left * distance * deltaTime* sign * snapSpeed;
            }
        }
    }

    void OnDisable()
    {
        mSnappingObject = null;
        mDragging = false;
        mInitialDecelerationRate = mScrollRect.decelerationRate;
    }

    void OnEnable()
    {
        mInitialDecelerationRate = mScrollRect.decelerationRate;
        mSnappingObject = FindSnapObject();
    }

    /// <summary>
    /// A direction of 0 returns the nearest child. A direction of ±1 returns the nearest child on
    /// that side beyond minSnapDistance, or the nearest child of all if none qualifies. The result
    /// is null only when the content has no children.
    /// </summary>
    GameObject FindSnapObject(float direction = 0f)
    {
        GameObject snapObject = null;
        var minDistance = float.MaxValue;

        for (int i = 0; i < mScrollRect.content.childCount; i++)
        {
            var t = mScrollRect.content.GetChild(i);
            var distance = Mathf.Abs(t.localPosition.x + mScrollRect.content.localPosition.x);
            var sign = Mathf.Sign(t.localPosition.x + mScrollRect.content.localPosition.x);

            if (distance < minDistance)
            {
                if (Mathf.Approximately(direction, 0f) || 
                    (Mathf.Approximately(direction, sign) && distance > minSnapDistance))
                {
                    minDistance = distance;
                    snapObject = t.gameObject;
                }
            }
        }

        // if no correct one was found, try and find the closest one
        if (!Mathf.Approximately(direction, 0f) && snapObject == null)
            snapObject = FindSnapObject();

        return snapObject;
    }
}
