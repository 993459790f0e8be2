/*
 * Base for aim visuals: each Draw overload sets the Start and End points, adding any offsets, then
 * calls the subclass's OnDraw to render them.
 */
using UnityEngine;

public abstract class AimComponent : ScriptableObject
{
    public Vector3 Start
    {
        get;
        private set;
    }
    public Vector3 End
    {
        get;
        private set;
    }

    public abstract bool Visible
    {
        get;
        set;
    }

    protected abstract void OnDraw();

    public void Draw(Vector3 start, Vector3 end, Vector3 startOffset, Vector3 endOffset)
    {
        this.Start = start + startOffset;
        this.End = end + endOffset;
        this.OnDraw();
    }

    public void Draw(Vector3 start, Vector3 end, Vector3 offset)
    {
        this.Start = start + offset;
        this.End = end + offset;
        this.OnDraw();
    }

    public void Draw(Vector3 start, Vector3 end)
    {
        this.Start = start;
        this.End = end;
        this.OnDraw();
    }

    /// <summary>
    /// Start keeps its value from the last draw; only End moves.
    /// </summary>
    public void Draw(Vector3 end)
    {
        this.End = end;
        this.OnDraw();
    }
}
