/*
 * Draws the aim as a straight two-point line that tapers from 0.08 width to zero; the line object
 * is created the first time Line is used.
 */
using UnityEngine;

public class AimLineComponent : AimComponent
{
    private const string SHADER_NAME = "Particles/Alpha Blended Premultiply";
    private LineRenderer mLine;
    public Color StartingColor;
    public Color EndingColor;

    private const float LINE_WIDTH = 0.08f;

    protected override void OnDraw()
    {
        this.Line.SetPosition(0, this.Start);
        this.Line.SetPosition(1, this.End);
    }

    public override bool Visible
    {
        get
        {
            // Reading Visible also builds the line if it does not exist yet.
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
                this.mLine.material = new Material(Shader.Find(AimLineComponent.SHADER_NAME));
                this.mLine.SetWidth(LINE_WIDTH, 0);
                this.mLine.SetVertexCount(2);
                // Colors are applied only when the line is built, so changing StartingColor or
                // EndingColor afterwards does not affect it.
                this.mLine.SetColors(this.StartingColor, this.EndingColor);
            }

            return this.mLine;
        }
    }
}
