using UnityEngine;

public partial class AimParabolaComponent
{
	/// <summary>
	/// Where a body launched from start with that velocity is after time seconds under gravity.
	/// </summary>
	private static void CalculatePosition(Vector3 start, Vector3 velocity, float time, out Vector3 position)
	{
		position = start + velocity * time + 0.5f * Physics.gravity * time * time;
	}
}
