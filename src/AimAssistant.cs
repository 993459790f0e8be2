/*
 * Turns a touch drag into an aim and a shot for the active cannon. Each touch is projected onto
 * the z = 0 plane. Began shows the parabola, and Moved redraws it and raises AimChanged with the
 * curve's first direction. Ended hides it, raises AimChanged again and raises PlacedShot with an
 * impulse when either launch speed reaches the threshold, then unregisters from LayerManager. The
 * speeds and direction are static fields that AimParabolaComponent writes while drawing, so a draw
 * has to come before each read; Start registers this object with ServiceManager so the parabola
 * can read ForceMultiplier.
 */
using UnityEngine;

public class AimAssistant : IInputReceivable, IServiceProvider
{
    private const string HOLE_NAME = "Hole";
    /// <summary>
    /// Minimum absolute value of either AimParabolaComponent.VYi or VX for a release to count as a
    /// shot; if both are below it, the drag ends without firing.
    /// </summary>
    private const float IMPULSE_THRESHOLD = 0.7f;

    private Vector3 mStart;
    private Vector3 mEnd;

    [SerializeField]
    private AimComponent mParabolaComponent;
    private Cannon mCanhaoAtivo;

    [SerializeField]
    private float mForceMultiplier = 2.0f;

    /// <summary>
    /// Plane through the origin with normal Vector3.back, i.e. the z = 0 plane that screen touches
    /// are projected onto.
    /// </summary>
    private Plane mCollisionPlane = new Plane(Vector3.back, Vector3.zero);

    public float ForceMultiplier
    {
        get
        {
            return this.mForceMultiplier;
        }
    }

    public event AimHandler AimChanged;
    public event ShotHandler PlacedShot;

    private void Start()
    {
        // Read once, so GameManager must have its cannon set by the time this Start runs; later
        // changes to GameManager.mCurrentCannon are not followed.
        this.mCanhaoAtivo = ServiceManager.Instance.Get<GameManager>().mCurrentCannon;
        // AimParabolaComponent.OnDraw fetches this object from ServiceManager to read
        // ForceMultiplier, so this registration has to come before any draw.
        ServiceManager.Instance.Add(this);
    }

    private void TransformPoints(Vector3 start, Vector3 end)
    {
        // The start is always the cannon's position; only end comes from the arguments.
        this.mStart = this.mCanhaoAtivo.transform.position;
        this.mEnd = end;
    }

    private void DrawComponents()
    {
        UnityEngine.Vector3 vector = ((this.mCanhaoAtivo.transform.FindChild(AimAssistant.HOLE_NAME)).position - this.mCanhaoAtivo.transform.position);
        // Hole offset scaled to place the parabola's end: x times 2.025, y times 2.25 clamped to
        // 0.3..0.5, z kept. For a hole at (0.2, 0.4, 0) from the cannon this gives (0.405, 0.5,
        // 0), since 0.9 clamps to 0.5.
        UnityEngine.Vector3 offset = new UnityEngine.Vector3(vector.x * 1.35f * 1.5f, Mathf.Clamp(vector.y * 1.5f * 1.5f, 0.3f, 0.5f), vector.z);
        // The curve starts at the hole (cannon position plus vector) and ends at the touch point
        // raised by offset.
        this.mParabolaComponent.Draw(this.mStart, this.mEnd, vector, offset);
    }

    public override bool OnTouch(Vector3 screenPosition, InputManager.TouchPhases touchPhase)
    {
        switch (touchPhase)
        {
            case InputManager.TouchPhases.Began:
                {
                    Vector3 hit = this.GetHitPoint(screenPosition);
                    this.TransformPoints(hit, hit);
                    this.mParabolaComponent.Visible = true;
                    this.DrawComponents();
                    break;
                }
            case InputManager.TouchPhases.Moved:
                {
                    this.TransformPoints(this.mStart, this.GetHitPoint(screenPosition));
                    this.DrawComponents();

                    if (this.AimChanged != null) // null check!
                    {
                        this.AimChanged(AimParabolaComponent.Direction);
                    }

                    break;
                }
            case InputManager.TouchPhases.Ended:
                {
                    this.mParabolaComponent.Visible = false;
                    // There is no redraw here, so Direction, VYi and VX below are the values from
                    // the last Began or Moved draw, while mEnd takes the release point.
                    this.TransformPoints(this.mStart, this.GetHitPoint(screenPosition));

                    if (this.AimChanged != null) // null check!
                    {
                        this.AimChanged(AimParabolaComponent.Direction);
                    }

                    // Drag length times the multiplier: a drag of 3 units with multiplier 2 gives
                    // impulse 6.
                    float impulse = (this.mEnd - this.mStart).magnitude * this.mForceMultiplier;

                    if (Mathf.Abs(AimParabolaComponent.VYi) >= IMPULSE_THRESHOLD || Mathf.Abs(AimParabolaComponent.VX) >= IMPULSE_THRESHOLD)
                    {
                        if (this.PlacedShot != null) // null check!
                        {
                            this.PlacedShot(impulse);
                        }
                    }

                    // Gives up input after the drag; GameManager registers this receiver again on
                    // the next Began touch.
                    LayerManager.Instance.UnregisterInputReceivable(this);
                    break;
                }
        }
        return true;
    }

    private Vector3 GetHitPoint(Vector3 screenPosition)
    {
        Ray ray = Camera.main.ScreenPointToRay(screenPosition);
        float distance;

        if (this.mCollisionPlane.Raycast(ray, out distance) == true)
        {
            return ray.GetPoint(distance);
        }

        // Returned when the ray misses the plane, for example a ray parallel to it, so aiming then
        // goes to the world origin.
        return Vector3.zero;
    }

    void OnDestroy()
    {
        ServiceManager.Instance.Remove(this);
    }
}
