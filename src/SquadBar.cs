/*
 * Progress bar for one faction. Its sprite is scaled horizontally to a 0–100 percentage, and the
 * bar is moved so that ally bars shrink toward the left and enemy bars toward the right.
 */
using UnityEngine;

public class SquadBar : MonoBehaviour
{
    private const float MAX_PERCENTAGE = 100.0f;
    private const float FULL_SIZE = 1.0f;

    public enum Faction
    {
        None,
        Ally,
        Enemy
    }

    private float mStartingX = 0;
    private float percentage;

    private float Proportion = 50.0f;
    private float mStartingWidth = 1.095312f;

    [SerializeField]
    private Faction mType;
    public Faction Type
    {
        get
        {
            return mType;
        }
    }

    public float Percentage
    {
        get
        {
            return percentage;
        }
    }

    private float StartingX
    {
        get
        {
            // Zero doubles as unset, so a bar whose x is exactly 0 on first read keeps re-reading
            // its current position.
            if (mStartingX == 0f)
            {
                mStartingX = transform.position.x;
            }
            return mStartingX;
        }
    }

    void Awake()
    {

    }

    void Start()
    {

    }

    void Update()
    {

    }

    public void ChangeProportion(float per)
    {
        percentage = per;
        tk2dSprite sprite = GetComponentInChildren<tk2dSprite>();
        // Only x is scaled, by per / 100: a value of 60 gives 0.6 of full width, and values over
        // 100 stretch past full size.
        sprite.scale = new Vector3(FULL_SIZE * per / MAX_PERCENTAGE, FULL_SIZE, FULL_SIZE);
        float currentWidth = GetComponentInChildren<tk2dSprite>().GetBounds().size.x;

        float newx;
        if (mType == Faction.Ally)
        {
            // The bar moves by half the width lost against mStartingWidth: a width of 0.6 shifts
            // it about 0.248 from StartingX, left for Ally and right for any other faction.
            newx = StartingX - ((mStartingWidth - currentWidth) / 2f);
        }
        else
        {
            newx = StartingX + ((mStartingWidth - currentWidth) / 2f);
        }
        this.transform.position = new Vector3(newx, transform.position.y, transform.position.z);
    }
}
