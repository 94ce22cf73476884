/*
 * Turns two port positions into a WPF path geometry for a link and publishes it through
 * DataGeometry, whose setter raises a change notification for bindings. GenerateLinkPath draws one
 * cubic Bezier when the destination lies ahead in the exit direction. Otherwise it draws a cubic
 * plus three smooth segments that loop out, around and back in.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using LocalTool.BaseINotify;

namespace SaftyRelay8901.Database
{
    public class CBezier: BaseModel
    {
        #region members
        private float node_width = 50;
        private float node_height = 50;
        /// <summary>
        /// Curve strength used only for forward links at least Node_width long.
        /// </summary>
        private float lineCurveScale = 0.75f;
        private Geometry _dataGeometry;
        #endregion
        #region properties

        public float Node_width { get => node_width; set => node_width = value; }
        public float Node_height { get => node_height; set => node_height = value; }
        public float LineCurveScale { get => lineCurveScale; set => lineCurveScale = value; }
        public Geometry DataGeometry
        {
            get { return _dataGeometry; }
            set
            {
                _dataGeometry = value;
                OnPropertyChanged("DataGeometry");
            }
        }

        #endregion

        #region public method

        /// <summary>
        /// direction is multiplied into every horizontal offset, so its sign sets which side the
        /// link leaves origin and enters destination.
        /// </summary>
        public void GenerateLinkPath(float origX, float origY, float destX, float destY, int direction)
        {
            string path_str = null;
            float deltaY = destY - origY;
            float deltaX = destX - origX;
            double linkLength = Math.Sqrt((double)(deltaY * deltaY + deltaX * deltaX));
            float multiple = LineCurveScale;
            float signY = 0;
            if (deltaX * direction>0)
            {
                // Short forward links scale the factor to 0.75*length/Node_width, e.g. width 50
                // and length 25 give 0.375.
                if (linkLength < Node_width)
                {
                    multiple = 0.75f - 0.75f * ((float)(Node_width - linkLength) / Node_width);
                }
            }
            else
            {
                // The backward factor runs from 0.4 down to 0.2 as the smaller of |dx| and |dy|
                // shrinks below Node_width, e.g. |dx| 100, |dy| 20 and width 50 give 0.28.
                multiple = 0.4f - 0.2f * Math.Max(0, (Node_width - Math.Min(Math.Abs(deltaX), Math.Abs(deltaY))) / Node_width);
            }
            if (deltaX * direction > 0)
            {
                // signY stays 0, so both handles sit level with their endpoints and the curve
                // leaves and enters horizontally.
                path_str = "M " + origX.ToString(CultureInfo.InvariantCulture) + " " + origY.ToString(CultureInfo.InvariantCulture) + " C " + (origX + direction * (Node_width * multiple)).ToString(CultureInfo.InvariantCulture) + " " + (origY + signY * Node_height).ToString(CultureInfo.InvariantCulture) + " " + (destX - direction * multiple * Node_width).ToString(CultureInfo.InvariantCulture) + " " + (destY - signY * Node_height).ToString(CultureInfo.InvariantCulture) + " " + destX.ToString(CultureInfo.InvariantCulture) + " " + destY.ToString(CultureInfo.InvariantCulture);
                DataGeometry = Geometry.Parse(path_str);
            }
            else
            {
                // The route runs through the floored midpoint; midX1/midY1 and midX2/midY2 are
                // bends placed Node_width*multiple beyond origin and destination.
                double middleX = Math.Floor(destX - deltaX / 2);
                double middleY = Math.Floor(destY - deltaY / 2);
                // if passing through the center of a node, place it on the outside
                if (deltaY == 0)
                {
                    middleY = destY + Node_height;
                }
                float halfHeight = Node_height/2;
                double centerY = (destY + middleY) / 2;

                float midX1 = origX + direction * Node_width * multiple;
                // Each bend height is clamped to within half a node height of its own endpoint.
                double midY1 = deltaY > 0 ? Math.Min(centerY - deltaY / 2, origY + halfHeight) : Math.Max(centerY - deltaY / 2, origY - halfHeight);
                float midX2 = destX - direction * Node_width * multiple;
                double midY2 = deltaY > 0 ? Math.Max(centerY, destY - halfHeight) : Math.Min(centerY, destY + halfHeight);

                float halfX = (origX + midX1) / 2;
                int halfY = deltaY > 0 ? 1 : -1;

                // These are the second control points for the four segments; each S segment
                // mirrors the previous second control point to get its first. Trace: origin
                // (100,100), destination (0,100), direction 1 and 50x50 nodes give multiple 0.2,
                // middle (50,150) and bends (110,125) and (-10,125), a loop below both nodes.
                float[,] points = new float[5, 2]{{halfX, origY}, {midX1, deltaY > 0 ? (float)Math.Max(origY, (midY1 - halfHeight)) : (float)Math.Min(origY, (midY1 + halfHeight))}, {halfX, deltaY > 0 ? (float)Math.Min(middleY, (midY1 + halfHeight)) : (float)Math.Max(middleY, (midY1 - halfHeight))}, {midX2, deltaY > 0 ? (float)Math.Max(middleY, (midY2 - halfHeight)) : (float)Math.Min(middleY, (midY2 + halfHeight))}, {(destX + midX2) / 2, destY}};
                // If the middle handle was clamped to half a node height from midY1, it moves
                // under the first bend. For vertical gaps under five node heights, the two outer
                // handles are also set a quarter node height from their bend heights.
                if (points[2, 1] == midY1 + halfY * halfHeight)
                {
                    if (Math.Abs(deltaY) < halfHeight * 10)
                    {
                        points[1, 1] = (float)midY1 - halfY * halfHeight / 2;
                        points[3, 1] = (float)midY2 - halfY * halfHeight / 2;
                    }
                    points[2, 0] = midX1;
                }
                path_str = "M " + origX.ToString(CultureInfo.InvariantCulture) + " " + origY.ToString(CultureInfo.InvariantCulture) + " C " + points[0, 0].ToString(CultureInfo.InvariantCulture) + " " + points[0, 1].ToString(CultureInfo.InvariantCulture) + " " + points[1, 0].ToString(CultureInfo.InvariantCulture) + " " + points[1, 1].ToString(CultureInfo.InvariantCulture) + " " + midX1.ToString(CultureInfo.InvariantCulture) + " " + midY1.ToString(CultureInfo.InvariantCulture)
                    + " S " + points[2, 0].ToString(CultureInfo.InvariantCulture) + " " + points[2, 1].ToString(CultureInfo.InvariantCulture) + " " + middleX.ToString(CultureInfo.InvariantCulture) + " " + middleY.ToString(CultureInfo.InvariantCulture)
                    + " S " + points[3, 0].ToString(CultureInfo.InvariantCulture) + " " + points[3, 1].ToString(CultureInfo.InvariantCulture) + " " + midX2.ToString(CultureInfo.InvariantCulture) + " " + midY2.ToString(CultureInfo.InvariantCulture)
                    + " S " + points[4, 0].ToString(CultureInfo.InvariantCulture) + " " + points[4, 1].ToString(CultureInfo.InvariantCulture) + " " + destX.ToString(CultureInfo.InvariantCulture) + " " + destY.ToString(CultureInfo.InvariantCulture);
                DataGeometry = Geometry.Parse(path_str);
            }
        }
        #endregion
    }
}
