/*
 * Turns RectTransform bounds into Rects in world or screen space. It also builds a matrix that
 * maps one RectTransform's world rect onto another's, with no rotation.
 */
using UnityEngine;

namespace SoltaVex.Core
{
	public static class RectTransformExtensions
	{
		public static Rect GetWorldRect(this RectTransform rectTransform)
		{
			// NOTE: This resulting rect should not be used directly with a rotated transform

			Vector3[] worldCorners = new Vector3[4];
			rectTransform.GetWorldCorners(worldCorners);

			// GetWorldCorners fills bottom-left, top-left, top-right, bottom-right. The size is
			// bottom-right minus top-left, so the height comes out negative when world y points
			// up.
			return new Rect(worldCorners[1], worldCorners[3] - worldCorners[1]); // Top left corner and bottom right corner
		}

		public static Rect GetScreenRect(this RectTransform rectTransform, Camera cam)
		{
			// NOTE: This resulting rect should not be used directly with a rotated transform

			Vector3[] worldCorners = new Vector3[4];
			Vector3[] screenPoints = new Vector3[2];
			rectTransform.GetWorldCorners(worldCorners);

			screenPoints[0] = RectTransformUtility.WorldToScreenPoint(cam, worldCorners[1]);
			screenPoints[1] = RectTransformUtility.WorldToScreenPoint(cam, worldCorners[3]);
			// Flipping y against Screen.height gives top-down screen coordinates, so the former
			// top-left corner has the smaller y and the size is positive.
			screenPoints[0].y = Screen.height - screenPoints[0].y;
			screenPoints[1].y = Screen.height - screenPoints[1].y;

			return new Rect(screenPoints[0], screenPoints[1] - screenPoints[0]);
		}
	    
	    public static Matrix4x4 GetRectTransformFitMatrix(this RectTransform source, RectTransform target, bool maintainAspectRatio = false)
	    {
	        Rect sourceRect = source.GetWorldRect();
	        Rect targetRect = target.GetWorldRect();

	        Vector2 scale;

	        if (maintainAspectRatio)
	        {
	            // A relatively wider source is fitted by width: a 200x100 source on a 100x100
	            // target gives ratio 2 and scale 0.5 on both axes, so the result is 100x50.
	            var useWidthFit = sourceRect.GetAspectRatio() / targetRect.GetAspectRatio() >= 1;

	            if (useWidthFit) scale = new Vector2(targetRect.width / sourceRect.width, targetRect.width / sourceRect.width);

	            else scale = new Vector2(targetRect.height / sourceRect.height, targetRect.height / sourceRect.height);
	        }
	        else
	        {
	            scale = new Vector2(targetRect.width / sourceRect.width, targetRect.height / sourceRect.height);
	        }

	        // The translation is the offset between the two centers, measured in the source's
	        // local space.
	        Vector2 position = source.worldToLocalMatrix.MultiplyPoint3x4(targetRect.center) - source.worldToLocalMatrix.MultiplyPoint3x4(sourceRect.center);

	        return Matrix4x4.TRS(position.ToVector3(), Quaternion.identity, scale.ToVector3(1.0f));
	    }
	}
}
