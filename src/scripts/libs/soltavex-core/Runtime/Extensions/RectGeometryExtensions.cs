/*
 * Helpers for carving up Rects in layout code. Rect is a struct, so each method works on a copy,
 * the caller's rect never changes, and results must be assigned. Offset moves a rect, the Expand
 * methods grow it about its center, the Split methods divide it into equal pieces, and the Slice
 * methods cut a piece off the left or top and return it with the remainder.
 */
using UnityEngine;

namespace SoltaVex.Core
{
    // NOTE: Assume immutable data structures here, returned rects are copies
    public static class RectGeometryExtensions
    {
        public static Rect Offset(this Rect self, Vector2 offset)
        {
            return Offset(self, offset.x, offset.y);
        }

        public static Rect Offset(this Rect self, float x, float y)
        {
            Rect returnRect = self;
            returnRect.x += x;
            returnRect.y += y;
            return returnRect;
        }

        public static Rect Expand(this Rect self, float border)
        {
            // border is added once to each size, not once per side, and the old center is then
            // restored: Rect(0,0,10,10).Expand(4) gives Rect(-2,-2,14,14). A negative border
            // shrinks the rect.
            Rect returnRect = self;
            returnRect.width += border;
            returnRect.height += border;
            returnRect.center = self.center;
            return returnRect;
        }

        public static Rect ExpandHorizontal(this Rect self, float border)
        {
            Rect returnRect = self;
            returnRect.width += border;
            returnRect.center = self.center;
            return returnRect;
        }

        public static Rect ExpandVertical(this Rect self, float border)
        {
            Rect returnRect = self;
            returnRect.height += border;
            returnRect.center = self.center;
            return returnRect;
        }

        public static Rect[] SplitX(this Rect self, int pieces = 2)
        {
            // Pieces have equal width and run left to right from x: Rect(0,0,90,20).SplitX(3)
            // gives x of 0, 30 and 60, each 30 wide. A pieces of zero returns an empty array.
            Rect[] splitRects = new Rect[pieces];
            float splitWidth = self.width / pieces;
            for (int i = 0; i < pieces; i++)
            {
                splitRects[i] = new Rect(self.x + i * splitWidth, self.y, splitWidth, self.height);
            }
            return splitRects;
        }

        public static Rect[] SplitY(this Rect self, int pieces = 2)
        {
            Rect[] splitRects = new Rect[pieces];
            float splitHeight = self.height / pieces;
            for (int i = 0; i < pieces; i++)
            {
                splitRects[i] = new Rect(self.x, self.y + i * splitHeight, self.width, splitHeight);
            }
            return splitRects;
        }

        // NOTE: Returns the remainder here automatically so it can be assigned (additionally the out variant of this makes assigning compile errors)
        public static Rect[] SliceProportionX(this Rect self, float widthProportion)
        {
            // widthProportion is a fraction of the width: 0.25 on Rect(0,0,200,50) gives the slice
            // (0,0,50,50) and the remainder (50,0,150,50).
            float splitWidth = self.width * widthProportion;

            Rect slice = new Rect(self.x, self.y, splitWidth, self.height);
            self.x += splitWidth;
            self.width -= splitWidth;

            return new Rect[] { slice, self }; // NOTE: Second rect is remainder of `self` after clipping
        }

        public static Rect[] SliceX(this Rect self, float width)
        {
            // width is absolute; a width larger than self.width leaves a remainder with negative
            // width.
            Rect slice = new Rect(self.x, self.y, width, self.height);
            self.x += width;
            self.width -= width;

            return new Rect[] { slice, self }; // NOTE: Second rect is remainder of `self` after clipping
        }

        public static Rect[] SliceProportionY(this Rect self, float heightProportion)
        {
            float splitHeight = self.height * heightProportion;

            Rect slice = new Rect(self.x, self.y, self.width, splitHeight);
            self.y += splitHeight;
            self.height -= splitHeight;

            return new Rect[] { slice, self }; // NOTE: Second rect is remainder of `self` after clipping
        }

        public static Rect[] SliceY(this Rect self, float height)
        {
            Rect slice = new Rect(self.x, self.y, self.width, height);
            self.y += height;
            self.height -= height;

            return new Rect[] { slice, self }; // NOTE: Second rect is remainder of `self` after clipping
        }

        public static Vector2 NormalizeWithin(this Vector2 self, Rect rect, bool clamp = true)
        {
          // Maps a point into 0..1 across the rect: (150,75) in Rect(100,50,100,50) gives
          // (0.5,0.5). Outside points are pinned to the edges unless clamp is false.
          Vector2 normalized = new Vector2((self.x - rect.xMin) / rect.width, (self.y - rect.yMin) / rect.height);
          if (clamp)
          {
            normalized.x = Mathf.Clamp01(normalized.x);
            normalized.y = Mathf.Clamp01(normalized.y);
          }
          return normalized;
        }

        public static float GetAspectRatio(this Rect rect)
        {
            // Width over height; a zero height gives infinity or NaN from the float division.
            return rect.width / rect.height;
        }
    }
}
