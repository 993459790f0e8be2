/*
 * Places an object relative to the edges of an orthographic camera's view, in the editor as well
 * as at runtime. Awake and OnValidate call Commit, which picks a camera, computes the position and
 * writes it to the local position while keeping z. On each axis whose anchor isn't None, the
 * position starts at the camera edge, shifts inward by half the object's size so the chosen edge
 * lines up, then adds Offset. Axes left at None keep their current value.
 */
using System;
using UnityEngine;

namespace peldador.Utils
{
	[ExecuteInEditMode]
	public class AnchoredPositioningBehaviour : MonoBehaviour
	{
		public ExternalXAnchor ReferenceAnchorForX;
		
		public ExternalYAnchor ReferenceAnchorForY;

		public InternalXAnchor InternalAnchorForX = InternalXAnchor.Center;
		
		public InternalYAnchor InternalAnchorForY = InternalYAnchor.Middle;
		
		public Vector2 Offset;
		
		public Camera Camera;

		/// <summary>
		/// The resolved camera, refreshed on every Commit so changes to the Camera field or the
		/// hierarchy take effect.
		/// </summary>
		private Camera mCamera;

		private Camera CurrentCamera
		{
			get
			{
				return mCamera;
			}
		}

		public void RefreshCamera()
		{
			if (Camera != null)
			{
				mCamera = Camera;
			}
			else
			{
				// Without an explicit camera, the nearest Camera on this object or an ancestor is
				// used, falling back to Camera.main.
				for (Transform transform = base.transform; transform != null; transform = transform.parent)
				{
					Camera component = transform.GetComponent<Camera>();
					if (component != null)
					{
						mCamera = component;
						return;
					}
				}
				mCamera = Camera.main;
			}
		}

		private void Awake()
		{
			Commit();
		}

		private void OnValidate()
		{
			Commit();
		}

		public void Commit()
		{
			RefreshCamera();
			Nullable<Vector2> newPosition = GetNewPosition();
			// The nullable always has a value here, because GetNewPosition returns a Vector2 on
			// every path.
			this.transform.localPosition = new Vector3(newPosition.Value.x, newPosition.Value.y, transform.localPosition.z);
		}

		private Nullable<Vector2> GetNewPosition()
		{
			Vector3 ortographicDrawingSize = CurrentCamera.GetOrtographicDrawingSize();
			

			float positionMirror = base.transform.localPosition.x;
			float positionY = base.transform.localPosition.y;

			// The object's measured size; half of each dimension is used by the internal anchor
			// shift.
			var sprite = GameObjectExtensions.GetSize(gameObject, true, true);

			if (this.ReferenceAnchorForX != ExternalXAnchor.None)
			{
				// Example: a drawing width of 10 with a Right anchor gives 5, an internal Right
				// anchor with object width 2 gives 4, and Offset.x of -0.5 gives 3.5.
				positionMirror = this.GetPositionForCoordinateForX(ortographicDrawingSize.x, this.ReferenceAnchorForX);
				
				CompensateInternalAnchorForX(ref positionMirror, sprite.x, this.InternalAnchorForX);

				CompensateOffset(Coordinate2D.X, ref positionMirror, this.Offset.x);
			}
			if (this.ReferenceAnchorForY != ExternalYAnchor.None)
			{
				positionY = this.GetPositionForCoordinateForY(ortographicDrawingSize.y, this.ReferenceAnchorForY);

				CompensateInternalAnchorForY(ref positionY, sprite.y, this.InternalAnchorForY);

				CompensateOffset(Coordinate2D.Y, ref positionY, this.Offset.y);
			}
			return new Vector2(positionMirror, positionY);
		}

		protected virtual float CompensateInternalAnchorForX(ref float currentObjectCoordinate, float objectDimension, InternalXAnchor internalAnchor)
		{
			switch (internalAnchor)
			{
				case InternalXAnchor.Left:
					// Center, or any other value, leaves the coordinate unchanged; the updated
					// value is also returned.
					currentObjectCoordinate += (objectDimension / 2);
					break;
				case InternalXAnchor.Right:
					currentObjectCoordinate -= (objectDimension / 2);
					break;
			}

			return currentObjectCoordinate;
		}

		protected virtual float CompensateInternalAnchorForY(ref float currentObjectCoordinate, float objectDimension, InternalYAnchor internalAnchor)
		{
			switch (internalAnchor)
			{
				// Y grows upward, so a Top anchor moves the center down by half the height.
				case InternalYAnchor.Top:
					currentObjectCoordinate -= (objectDimension / 2);
					break;
				case InternalYAnchor.Bottom:
					currentObjectCoordinate += (objectDimension / 2);
					break;
			}

			return currentObjectCoordinate;
		}

		protected virtual float GetPositionForCoordinateForX(float cameraSize, ExternalXAnchor anchorType)
		{
			float result = 0;

			switch (anchorType)
			{
				case ExternalXAnchor.Left:
					// Positions are measured from the view's center, so the edges sit at plus or
					// minus half the drawing size, and any other anchor value gives 0.
					result = -(cameraSize / 2);
					break;
				case ExternalXAnchor.Right:
					result = cameraSize / 2;
					break;
			}

			return result;
		}

		protected virtual float GetPositionForCoordinateForY(float cameraSize, ExternalYAnchor anchorType)
		{
			float result = 0;

			switch (anchorType)
			{
				case ExternalYAnchor.Bottom:
					result = -(cameraSize / 2);
					break;
				case ExternalYAnchor.Top:
					result = cameraSize / 2;
					break;
			}

			return result;
		}

		protected virtual void CompensateOffset(Coordinate2D coordinate, ref float position, float offset)
		{
			// Overridable hook; the base adds the offset unchanged on both axes.
			position += offset;
		}
	}
}
