/*
 * Turns pointer input on a UI joystick into an offset from the joystick's center, draws the thumb
 * there, and reports movement as CHARACTER_NOTIFY_BY_ID commands for the local seat. A press
 * counts only if it lands within thumbRadius of the center; later drags are measured from that
 * press point and clamped to moveableRadius. Each drag sends JOYSTICK_DRAG, and it also sends
 * JOYSTICK_MOVE when movement starts again after a pause. Update watches for the axis to stop
 * changing, then sends a final JOYSTICK_MOVE and pauses. Release sends JOYSTICK_STOP and recenters
 * the thumb.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class JoystickController : EventTrigger
{

    [SerializeField]
    private Camera uiCamera;
    [SerializeField]
    private Transform thumb;
    [SerializeField]
    private float thumbRadius;
    [SerializeField]
    private float moveableRadius;
    /// <summary>
    /// Added to a viewport point and scaled by screen size, this gives a position relative to the
    /// joystick center. For example, with a screen width of 1000 and localPosition.x of -300,
    /// offset.x is -0.2, so a touch at viewport x 0.2 maps to (0.2 - 0.2) * 1000 = 0, the center.
    /// </summary>
    private Vector2 viewportOffset;
    /// <summary>
    /// Center-relative point of the accepted press. It is subtracted on drag so the thumb moves by
    /// the finger's travel instead of jumping to the press point.
    /// </summary>
    private Vector2 touchOffset;
    private bool isTouch;
    private Vector2 joystickAxis;
    private Vector2 lastJoystickAxis;
    /// <summary>
    /// Counts consecutive Update frames in which joystickAxis did not change.
    /// </summary>
    private int equalNumber;
    /// <summary>
    /// Starts true, so the first drag counts as resuming movement and sends JOYSTICK_MOVE.
    /// </summary>
    private bool isPause = true;

    void Start()
    {
        if (uiCamera == null)
        {
            uiCamera = Camera.main;
        }
        if (thumb == null)
        {
            thumb = transform.Find("Thumb");
        }
        // A zero inspector value means unset, so the radius defaults to half the RectTransform
        // width.
        if (thumbRadius == 0)
        {
            thumbRadius = thumb.GetComponent<RectTransform>().sizeDelta.x / 2;
        }
        if (moveableRadius == 0)
        {
            moveableRadius = transform.GetComponent<RectTransform>().sizeDelta.x / 2;
        }
        viewportOffset.Set(-0.5f - transform.localPosition.x / LANVAZA.GameData.ScreenWidth, -0.5f - transform.localPosition.y / LANVAZA.GameData.ScreenHeight);
    }

    void Update()
    {
        if (!isPause)
        {
            if (lastJoystickAxis == joystickAxis)
            {
                equalNumber++;
                // Fires on the fifth consecutive unchanged frame. It sends the resting axis once
                // and pauses until the next drag.
                if (equalNumber > 4)
                {
                    isPause = true;
                    equalNumber = 0;
                    Facade.Instance.SendMessageCommand("CHARACTER_NOTIFY_BY_ID", new object[] { LANVAZA.GameData.BattleStateData.SelfSeatId, "JOYSTICK_MOVE", joystickAxis });
                }
            }
            else
            {
                lastJoystickAxis = joystickAxis;
                equalNumber = 0;
            }
        }
    }

    public override void OnDrag(PointerEventData eventData)
    {
        // Drags that follow a press outside thumbRadius are ignored.
        if (!isTouch)
        {
            return;
        }
        Vector3 touchVector = uiCamera.ScreenToViewportPoint(eventData.position);
        joystickAxis.Set((touchVector.x + viewportOffset.x) * LANVAZA.GameData.ScreenWidth,//视角偏移，保证圆心在屏幕中央
            (touchVector.y + viewportOffset.y) * LANVAZA.GameData.ScreenHeight);
        // Example: with moveableRadius 100, a raw offset of (120, 160) has magnitude 200 and is
        // scaled down to (60, 80).
        joystickAxis = Vector2.ClampMagnitude(joystickAxis - touchOffset, moveableRadius);
        thumb.localPosition = joystickAxis;
        Facade.Instance.SendMessageCommand("CHARACTER_NOTIFY_BY_ID", new object[] { LANVAZA.GameData.BattleStateData.SelfSeatId, "JOYSTICK_DRAG", joystickAxis });
        // True after a press or after Update paused, so JOYSTICK_MOVE is sent once per resumption.
        if (isPause)
        {
            isPause = false;
            equalNumber = 0;
            Facade.Instance.SendMessageCommand("CHARACTER_NOTIFY_BY_ID", new object[] { LANVAZA.GameData.BattleStateData.SelfSeatId, "JOYSTICK_MOVE", joystickAxis });
        }
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        // This local has the same name as the field; the field is only overwritten once the press
        // is accepted.
        Vector2 touchOffset = uiCamera.ScreenToViewportPoint(eventData.position);
        touchOffset.Set((touchOffset.x + viewportOffset.x) * LANVAZA.GameData.ScreenWidth,//视角偏移，保证圆心在屏幕中央
            (touchOffset.y + viewportOffset.y) * LANVAZA.GameData.ScreenHeight);
        // A press outside the thumb's radius leaves the joystick inert until the next press.
        if (touchOffset.magnitude > thumbRadius)
        {
            isTouch = false;
            return;
        }
        isTouch = true;
        this.touchOffset = touchOffset;
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        // Runs even when the press was rejected, so JOYSTICK_STOP is sent on every release.
        isTouch = false;
        isPause = true;
        thumb.localPosition = Vector3.zero;
        Facade.Instance.SendMessageCommand("CHARACTER_NOTIFY_BY_ID", new object[] { LANVAZA.GameData.BattleStateData.SelfSeatId, "JOYSTICK_STOP" });
    }
}
