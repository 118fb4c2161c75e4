/*
 * Attribute that tags action classes with an optional menu path, stored read-only in menu; several
 * classes here pass null explicitly.
 */
using System;

namespace SoltaVex.RalleTo.Features.PlotPoints.Attributes
{
    public class PlotPointListedActionAttribute : Attribute
    {
        public PlotPointListedActionAttribute(string menu = null)
        {
            this.menu = menu;
        }

        public string menu { get; private set; }
    }
}
