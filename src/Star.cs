/*
 * Places a star marker along a slider by mapping a 0–100 percentage to an x between −1.05 and
 * 1.10; y and z stay where they are.
 */
using UnityEngine;

public class Star : MonoBehaviour
{
	void Start ()
	{
	
	}
	
	void Update ()
	{
	
	}

    public void SetPosition(float percentage)
    {
        const float MAX_PERCENTAGE = 100.0f;
        const float MAX_SLIDER_RANGE = 2.15f;
        const float POSITION_OFFSET = 1.05f;

        // For example, 50 gives 50 × 2.15 / 100 − 1.05 = 0.025.
        float newPosition = ((percentage * MAX_SLIDER_RANGE) / MAX_PERCENTAGE) - POSITION_OFFSET;
        this.transform.position = new Vector3(newPosition, this.transform.position.y, this.transform.position.z);
    }
}
