/*
 * Moves a UI element to an anchored position configured for the current screen aspect ratio, once,
 * on Start. Each data entry holds a width, a height and a position. The first entry whose ratio is
 * within 0.001 of the screen's wins. If none matches, the element keeps its authored position.
 */
using System;
using UnityEngine;


[Serializable]
public class AspectRatioPositionData
{
    [SerializeField]
    private int _width = 0;

    [SerializeField]
    private int _height = 0;

    [SerializeField]
    private Vector2 _anchoredPosition = new Vector2();

    public float aspect
    {
        get
        {
            // A zero height returns 0 instead of dividing by zero, so such an entry can only match
            // an aspect near 0.
            if(_height != 0)
            {
                return (float)_width / _height;
            }

            return 0;            
        }
    }

    public Vector2 anchoredPosition
    {
        get
        {
            return _anchoredPosition;
        }
    }
}

public class AspectRatioPosition : MonoBehaviour
{
    [SerializeField]
    private AspectRatioPositionData[] _aspectRatioPositions = null;

    private Vector2? GetAspectRatioPosition(int width, int height)
    {
        // With a 1920x1080 screen (about 1.7778), an entry of 16x9 matches, while 16x10 (1.6) does
        // not. Order matters when entries are closer together than this tolerance.
        float tolerance = 0.001f;

        float aspect = (float)width / height;

        for(int i = 0; i < _aspectRatioPositions.Length; i++)
        {
            if(Mathf.Abs(_aspectRatioPositions[i].aspect - aspect) < tolerance)
            {
                return _aspectRatioPositions[i].anchoredPosition;
            }
        }

        // Null signals that no entry matched, letting Start leave the position untouched.
        return null;
    }

    private void Start()
    {
        RectTransform rt = transform as RectTransform;
        Vector2? anchoredPosition = GetAspectRatioPosition(Screen.width, Screen.height);
        if (anchoredPosition.HasValue)
        {
            rt.anchoredPosition = anchoredPosition.Value;
        }
    }
}
