using System.Collections;
using DG.Tweening;
using SoltaVex.RalleTo.Utils;
using UnityEngine;

/// <summary>
/// Coroutines that move a transform over time. Run them with StartCoroutine.
/// </summary>
public static class Auto
{
    /// <summary>
    /// Moves the transform in world space to the target along a curve that bulges in the given direction.
    /// </summary>
    /// <param name="transform">The transform to move</param>
    /// <param name="curveDirection">Direction the curve bows out to, relative to the straight line</param>
    /// <param name="target">World position to reach</param>
    /// <param name="duration">Seconds the move takes</param>
    /// <param name="ease">How the progress follows the time</param>
    public static IEnumerator CurveToWorld(Transform transform, Vector2 curveDirection, Vector2 target, float duration, Ease ease)
    {
        Vector3 start = transform.position;
        Vector3 end = new Vector3(target.x, target.y, start.z);

        float distance = Vector3.Distance(start, end);
        Vector3 control = (start + end) * 0.5f + (Vector3)(curveDirection.normalized * distance * 0.5f);

        float elapsed = 0f;
        while (elapsed < duration)
        {
            if (transform == null)
            {
                yield break;
            }

            float t = Evaluate(ease, elapsed / duration);
            float u = 1f - t;
            transform.position = u * u * start + 2f * u * t * control + t * t * end;

            yield return null;
            elapsed += Time.deltaTime;
        }

        if (transform != null)
        {
            transform.position = end;
        }
    }

    /// <summary>
    /// Moves the transform in its parent's space to the target position.
    /// </summary>
    public static IEnumerator MoveTo(Transform transform, Vector2 target, float duration, EaseType ease)
    {
        Vector3 start = transform.localPosition;
        Vector3 end = new Vector3(target.x, target.y, start.z);

        float elapsed = 0f;
        while (elapsed < duration)
        {
            if (transform == null)
            {
                yield break;
            }

            transform.localPosition = start + (end - start) * Evaluate(ease, elapsed / duration);

            yield return null;
            elapsed += Time.deltaTime;
        }

        if (transform != null)
        {
            transform.localPosition = end;
        }
    }

    private static float Evaluate(Ease ease, float t)
    {
        t = Mathf.Clamp01(t);

        if (ease == Ease.Linear)
        {
            return t;
        }

        // Ease out (quadratic), the default easing.
        return 1f - (1f - t) * (1f - t);
    }

    private static float Evaluate(EaseType ease, float t)
    {
        t = Mathf.Clamp01(t);

        switch (ease)
        {
            case EaseType.EaseIn:
                return t * t;
            case EaseType.EaseOut:
                return 1f - (1f - t) * (1f - t);
            case EaseType.EaseInOut:
                return t * t * (3f - 2f * t);
            default:
                return t;
        }
    }
}
