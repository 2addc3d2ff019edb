using UnityEngine;

/// <summary>
/// Moves a background cloud from where it is to point2, then back to point1 and on between the
/// two, taking MoveTime seconds from one point to the other.
/// </summary>
public class BackGroudMove : MonoBehaviour
{
    public int MoveTime;
    public Vector2 point1;
    public Vector2 point2;

    bool back;

    void Update()
    {
        RectTransform rect = GetComponent<RectTransform>();
        Vector2 offset = (back ? point1 : point2) - rect.anchoredPosition;
        float step = Vector2.Distance(point1, point2) / MoveTime * Time.deltaTime;
        if (offset.magnitude <= step)
        {
            rect.anchoredPosition = back ? point1 : point2;
            back = !back;
        }
        else
        {
            rect.anchoredPosition += offset.normalized * step;
        }
    }
}
