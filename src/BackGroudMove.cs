using UnityEngine;

/// <summary>
/// Moves a background cloud from point1 to point2 in MoveTime seconds and back.
/// </summary>
public class BackGroudMove : MonoBehaviour
{
    public int MoveTime;
    public Vector2 point1;
    public Vector2 point2;
}
