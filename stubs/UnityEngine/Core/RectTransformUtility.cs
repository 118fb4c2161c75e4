// Stand-in for Unity's RectTransformUtility (UnityEngine): conversions between UI rectangles, world and screen.
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            Vector3 screen = cam == null ? worldPoint : cam.WorldToScreenPoint(worldPoint);
            return new Vector2(screen.x, screen.y);
        }

        // The child's rectangle in the root's local space.
        public static Bounds CalculateRelativeRectTransformBounds(Transform root, Transform child)
        {
            RectTransform rect = child as RectTransform;
            if (rect == null)
            {
                return new Bounds(Vector3.zero, Vector3.zero);
            }
            // Only the child's own corners count here; Unity also takes in the rectangles of all
            // the child's descendants.
            Vector3[] corners = new Vector3[4];
            rect.GetWorldCorners(corners);
            Matrix4x4 toRoot = root.worldToLocalMatrix;
            Bounds bounds = new Bounds(toRoot.MultiplyPoint3x4(corners[0]), Vector3.zero);
            for (int i = 1; i < 4; i++)
            {
                bounds.Encapsulate(toRoot.MultiplyPoint3x4(corners[i]));
            }
            return bounds;
        }
    }
}
