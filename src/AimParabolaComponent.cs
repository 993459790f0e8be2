/*
 * Draws the aim as a sampled projectile arc and publishes its launch figures. Each OnDraw first
 * computes, in static fields, the vertical speed that reaches End's height and the horizontal
 * speed that covers the x gap in that rise time. It then samples positions every 0.01 s from Start
 * with velocity (End − Start) × ForceMultiplier, stopping at the apex or, when
 * CompleteProjectileTrajectory is active, at y = −0.5. The first segment becomes the static
 * Direction, which AimAssistant reads after drawing to turn the cannon and decide whether to fire.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class AimParabolaComponent : AimComponent
{
    private const string SHADER_NAME = "tk2d/BlendVertexColor";
    /// <summary>
    /// Time step between sampled curve points, in seconds.
    /// </summary>
    private const float DELTA_TIME = 0.01f;
    private LineRenderer mLine;
    private readonly Color StartColor = Constantes.GINGER ? new Color(255f / 255f, 42f / 255f, 70f / 255f, 127f / 255f) : new Color(255f / 255f, 81f / 255f, 0f / 255f, 127f / 255f);
    private readonly Color EndColor = Constantes.GINGER ? new Color(255f / 255f, 42f / 255f, 70f / 255f, 127f / 255f) : new Color(255f / 255f, 81f / 255f, 0f / 255f, 127f / 255f);

    private const float LINE_WIDTH = 0.05f;
    private const float LINE_WIDTH_END = 0.005f;

    /// <summary>
    /// Results of the last CalculateSpeeds call, which AimAssistant tests against its threshold;
    /// being static, they are shared by every instance.
    /// </summary>
    public static float VYi;
    public static float VYf;
    public static float SYi;
    public static float SYf;
    public static float GY;
    public static float VX;
    public static float SXi;
    public static float SXf;

    public static Vector3 Direction;

    private static IEnumerable<Vector3> GenerateCurve(Vector3 start, Vector3 velocity)
    {
        Vector3 p0 = start;
        float time = AimParabolaComponent.DELTA_TIME;

        Vector3 p;
        CalculatePosition(start, velocity, time, out p);

        yield return start;
        // Normal mode stops at the apex: sampling continues only while each point is higher than
        // the one before. If the first step does not rise, only start is returned.
        if (!CompleteProjectileTrajectory.Active)
        {
            while (p.y > p0.y)
            {
                yield return p;

                time += AimParabolaComponent.DELTA_TIME;
                p0 = p;
                CalculatePosition(start, velocity, time, out p);
            }
        }
        else
        {
            // Full-trajectory mode keeps sampling until the point falls to y = −0.5 or lower.
            while (p.y > -0.5f)
            {
                yield return p;

                time += AimParabolaComponent.DELTA_TIME;
                CalculatePosition(start, velocity, time, out p);
            }
        }
    }

    protected override void OnDraw()
    {
        AimAssistant assistant = ServiceManager.Instance.Get<AimAssistant>();

        float multiplier = assistant.ForceMultiplier;

        CalculateSpeeds(this.Start, this.End);

        // The curve's velocity is the Start-to-End vector times ForceMultiplier, the same
        // multiplier used for the shot impulse.
        Vector3[] points = GenerateCurve(this.Start, (this.End - this.Start) * multiplier).ToArray();
        if (points.Length > 1)
        {
            // Direction is the first segment, from start to the point one DELTA_TIME later; when
            // only one point exists, Direction keeps its previous value.
            Direction = points[1] - points[0];
        }
        int length = points.Length;

        this.Line.SetVertexCount(length);

        this.Line.SetWidth(LINE_WIDTH, LINE_WIDTH_END);

        for (int i = 0; i < length; i++)
        {
            this.Line.SetPosition(i, points[i]);
        }
    }

    private static void CalculateSpeeds(Vector3 start, Vector3 end)
    {
        AimParabolaComponent.VYf = 0;
        AimParabolaComponent.SYi = start.y;
        AimParabolaComponent.SYf = end.y;
        AimParabolaComponent.GY = Physics.gravity.y;
        // Launch speed that just reaches End's height with zero vertical speed, from v² = u² +
        // 2as. With gravity −9.81 and a rise of 1, VYi = √19.62 ≈ 4.43. If End is lower than
        // Start, the argument is negative and Mathf.Sqrt returns NaN.
        AimParabolaComponent.VYi = Mathf.Sqrt(AimParabolaComponent.VYf * AimParabolaComponent.VYf - ((2 * AimParabolaComponent.GY) * (AimParabolaComponent.SYf - AimParabolaComponent.SYi)));
        float timeToZeroVelocity = (AimParabolaComponent.VYf - AimParabolaComponent.VYi) / AimParabolaComponent.GY;
        AimParabolaComponent.SXi = start.x;
        AimParabolaComponent.SXf = end.x;
        // Horizontal speed that covers the x distance in the rise time: 4.43 / 9.81 ≈ 0.45 s, so a
        // 2-unit gap gives VX ≈ 4.43. A NaN from above carries into VX, and then both fail
        // AimAssistant's threshold test.
        AimParabolaComponent.VX = (AimParabolaComponent.SXf - AimParabolaComponent.SXi) / timeToZeroVelocity;
    }

    public override bool Visible
    {
        get
        {
            return this.Line.GetComponent<Renderer>().enabled;
        }
        set
        {
            this.Line.GetComponent<Renderer>().enabled = value;
        }
    }

    private LineRenderer Line
    {
        get
        {
            if (this.mLine == null)
            {
                this.mLine = new GameObject(this.GetType().Name).AddComponent<LineRenderer>();
                this.mLine.material = new Material(Shader.Find(AimParabolaComponent.SHADER_NAME));
                this.mLine.SetVertexCount(2);
                this.mLine.SetColors(this.StartColor, this.EndColor);
            }

            return this.mLine;
        }
    }
}
