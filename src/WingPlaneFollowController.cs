/*
 * Moves a wing plane's transform to follow a target transform. When not turning, or more than 2
 * units away, it eases toward the target with a lerp factor that grows every frame and snaps once
 * the factor reaches 1. While turning within 2 units, it steers with a smoothed velocity aimed at
 * the target's predicted position. Init must run before Update; Reset and Close show or hide the
 * plane.
 */
using UnityEngine;
using LANVAZA;

public class WingPlaneFollowController : MonoBehaviour
{
    private Transform target;
    private Aircraft aircraft;
    private AircraftData aircraftData;
    public bool isTurn = false;

    private BattleWingPlane battleWingPlane;

    private Vector3 targetPosition;
    private Vector3 velocity;

    float smoothingTime;
    float prediction;

    public void Init(Transform target, BattleWingPlane battleWingPlane, Aircraft aircraft)
    {
        this.target = target;
        this.battleWingPlane = battleWingPlane;
        this.aircraft = aircraft;
        this.aircraftData = aircraft.CharacterData;

        smoothingTime = 0.2f;
        // prediction scales the target's per-second velocity added to its position when steering.
        prediction = 0.9f;
    }    

    float t = 0.1f;
    void Update()
    {
        float dist = Vector3.Distance(transform.position, target.position);
        if (!isTurn || dist >2f)
        {
            targetPosition = target.position;
            velocity = Vector3.zero;

            // t starts at 0.1 and grows by 0.05 per frame, so easing snaps after roughly 18
            // frames; a gap over 2 units snaps at once.
            if (t >= 1 || dist >2f)
            {
                transform.position = target.position;
                t = 1;
            }
            else
            {
                transform.position = Vector3.Lerp(transform.position, target.position, t);
                t += 0.05f;
            }
            transform.eulerAngles = target.eulerAngles;
            return;
        }
        // Resetting t makes the next non-turning phase ease from 0.1 again.
        t = 0.1f;
        transform.eulerAngles = target.eulerAngles;
         // Target velocity is its displacement since the previous frame divided by the frame time.
         Vector3 targetVelocity = (target.position - targetPosition) / Time.deltaTime;
         targetPosition = target.position;

         float delta = 0.1f;
         // Each frame keeps 90% of the previous velocity and adds 10% of the vector toward the
         // predicted point.
         velocity = velocity * (1f - delta) + (targetPosition + targetVelocity * prediction - transform.position) * delta;
         transform.position += velocity * Time.deltaTime;
    }

    /// <summary>
    /// Reactivates the plane and places it on the target with zero velocity, so the next turning
    /// frame starts from rest.
    /// </summary>
    public void Reset()
     {
         this.gameObject.SetActive(true);
         this.velocity = Vector2.zero;
         targetPosition = target.position;
         transform.position = target.position;
     }
    public void Close()
    {
        this.gameObject.SetActive(false);
    }
}
