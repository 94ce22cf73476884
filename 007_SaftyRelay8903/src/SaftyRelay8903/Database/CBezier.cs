/*
 * Builds the curved wire drawn between an output pin and an input pin, as WPF path-markup text
 * parsed into a Geometry. GenerateLinkPath picks one of two shapes. It uses a single cubic curve
 * when the input lies on the side the output faces, and otherwise a route of one cubic segment
 * followed by three smooth segments that loops back around. Node width, node height and the curve
 * scale set how far the curve bulges. Assigning DataGeometry raises a property change through
 * BaseModel so a bound path redraws.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using LocalTool.BaseINotify;

namespace SaftyRelay8903.Database
{
    /// <summary>
    /// 数据绑定
    /// </summary>
    public class CBezier : BaseModel
    {
        private Geometry _dataGeometry;
        private float node_width = 50;
        private float node_height = 50;
        /// <summary>
        /// Used only for a forward link whose length is at least the node width; every other case
        /// computes its own scale.
        /// </summary>
        private float lineCurveScale = 0.75f;


        /// <summary>
        /// 结点的宽
        /// </summary>
        public float Node_width
        {
            get { return node_width; }
            set { node_width = value; }
        }
        /// <summary>
        /// 结点的长
        /// </summary>
        public float Node_height
        {
            get { return node_height; }
            set { node_height = value; }
        }
        /// <summary>
        /// 曲线的收缩系数
        /// </summary>
        public float LineCurveScale
        {
            // None of these three setters raises a change notification; new values take effect
            // only at the next GenerateLinkPath call.
            get { return lineCurveScale; }
            set { lineCurveScale = value; }
        }

        /// <summary>
        /// 数据绑定直接的点
        /// </summary>
        public Geometry DataGeometry
        {
            get { return _dataGeometry; }
            set
            {
                _dataGeometry = value;
                OnPropertyChanged("DataGeometry");
            }
        }

        /// <summary>
        /// 输出坐标与输入坐标的关系
        /// </summary>
        /// <param name="origX">输出的坐标</param>
        /// <param name="origY"></param>
        /// <param name="destX">输入的坐标</param>
        /// <param name="destY"></param>
        /// <param name="direction">输出和输入的直接关系</param>
        public void GenerateLinkPath(float origX, float origY, float destX, float destY, int direction)
        {
            string pathMG = null;
            // c is the vertical gap and c1 the horizontal gap; l is the straight distance, e.g.
            // (0,0) to (30,40) gives l = 50.
            float c = destY - origY;
            float c1 = destX - origX;
            double l = Math.Sqrt(c * c + c1 * c1);
            float curveScale = LineCurveScale;

            //纵向偏移系数
            float offsetRadio = 0;

            //注意的地方 坐标原点在左上角
            if (c1 * direction > 0)
            {
                if (l < Node_width)
                {
                    // Short forward links flatten linearly using the fixed 0.75 rather than
                    // LineCurveScale: l = 25 with width 50 gives 0.75 - 0.375 = 0.375, and l = 0
                    // gives 0.
                    curveScale = 0.75f - 0.75f * ((float)(Node_width - l) / Node_width);
                }
            }
            else
            {
                // The backward scale ranges from 0.2 to 0.4 and depends on the smaller gap: a
                // smaller gap of 10 with width 50 gives 0.4 - 0.2 * 0.8 = 0.24, and a smaller gap
                // of 50 or more gives 0.4.
                curveScale = 0.4f - 0.2f * Math.Max(0, (Node_width - Math.Min(Math.Abs(c1), Math.Abs(c))) / Node_width);
            }

            //distort 扭曲
            float distorX;
            // Both control points are pushed Node_width * curveScale along the direction from each
            // end, and offsetRadio 0 keeps their Y on the endpoints. For example, (0,0) to
            // (100,20) at scale 0.75 gives control points (37.5,0) and (62.5,20). InvariantCulture
            // keeps the decimal point that Geometry.Parse expects.
            if (c1 * direction > 0)
            {
                //正数是水平方向
                pathMG = "M " + origX.ToString(CultureInfo.InvariantCulture) + " " + origY.ToString(CultureInfo.InvariantCulture) + " " +
                    "C " + (distorX = origX + direction * (Node_width * curveScale)).ToString(CultureInfo.InvariantCulture) + " " + (offsetRadio * Node_height + origY).ToString(CultureInfo.InvariantCulture) + " " +
                    (distorX = destX - direction * curveScale * Node_width).ToString(CultureInfo.InvariantCulture) + " " + (-offsetRadio * Node_height + destY).ToString(CultureInfo.InvariantCulture) + " " +
                    destX.ToString(CultureInfo.InvariantCulture) + " " + destY.ToString(CultureInfo.InvariantCulture);
                // Returning here skips the backward route below.
                DataGeometry = Geometry.Parse(pathMG); return;
            }

            #region 不常用的坐标水平差值的计算
            //all的差值的中心点
            double x = Math.Floor((double)(destX - c1 / 2));
            double y = Math.Floor((double)(destY - c / 2));
            // With equal heights the midpoint would sit on the wire's own row, so it is moved one
            // node height lower on screen to make the loop visible.
            if (c == 0)
            {
                //垂直差值为0时的中心点
                y = destY + Node_height;
            }

            //每一对结点的差值
            float YUp = Node_height / 2;//半高

            //第二步的结点
            double centerDestOrig = (destY + y) / 2;
            // For the route (100,0) to (0,100) with direction 1: the scale is 0.4, the midpoint is
            // (50,50), centerDestOrig is 75, second is 120, four is 25, third is -20 and five is
            // 75. The anchors are therefore (100,0), (120,25), (50,50), (-20,75) and (0,100).
            float secondDestOrig = origX + direction * Node_width * curveScale;
            // The exit height is kept within half a node height of origY, on the side toward the
            // destination; five does the same near destY.
            double fourDestOrig = c > 0 ? Math.Min(centerDestOrig - c / 2, origY + YUp) : Math.Max(centerDestOrig - c / 2, origY - YUp);
            float thridDestOrig = destX - direction * Node_width * curveScale;
            double fiveDestOrig = c > 0 ? Math.Max(centerDestOrig, destY - YUp) : Math.Min(centerDestOrig, destY + YUp);

            //每一对的起始坐标值
            float XDestOrig = (origX + secondDestOrig) / 2;

            //表达式匹配的方向
            int intSignDestOrig = c > 0 ? 1 : -1;

            //MX表达式值
            float[,] pathXYValues = new float[5, 2]
            {
                { XDestOrig , origY },
                { secondDestOrig , c > 0 ? (float)Math.Max(origY, fourDestOrig - YUp) : (float)Math.Min(origY, fourDestOrig + YUp) },
                { XDestOrig , c > 0 ? (float)Math.Min(y, fourDestOrig + YUp) : (float)Math.Max(y, fourDestOrig - YUp) },
                { thridDestOrig, c > 0 ? (float)Math.Max(y, fiveDestOrig - YUp) : (float)Math.Min(y, fiveDestOrig + YUp) },
                { (destX + thridDestOrig) / 2, destY }
            };

            //如果输入端出现在了输出端的左侧  纵向坐标不发生偏移
            if (pathXYValues[2, 1] == fourDestOrig + intSignDestOrig * YUp)
            {
                //如果纵向差值更小 曲线稍微平滑一些
                if (Math.Abs(c) < YUp * 10)
                {
                    // For vertical gaps under ten half-heights (250 with the defaults), the
                    // control points are pulled back half a half-height to soften the bend.
                    pathXYValues[1, 1] = (float)fourDestOrig - intSignDestOrig * YUp / 2;
                    pathXYValues[3, 1] = (float)fiveDestOrig - intSignDestOrig * YUp / 2;
                }
                pathXYValues[2, 0] = secondDestOrig;
            }

            // Each S segment mirrors the previous segment's second control point, so the joins at
            // the anchors stay smooth.
            pathMG = "M " + origX.ToString(CultureInfo.InvariantCulture) + " " + origY.ToString(CultureInfo.InvariantCulture) + " " +
        "C " + pathXYValues[0, 0].ToString(CultureInfo.InvariantCulture) + " " + pathXYValues[0, 1].ToString(CultureInfo.InvariantCulture) + " " + pathXYValues[1, 0].ToString(CultureInfo.InvariantCulture) + " " + pathXYValues[1, 1].ToString(CultureInfo.InvariantCulture) + " " + secondDestOrig.ToString(CultureInfo.InvariantCulture) + " " + fourDestOrig.ToString(CultureInfo.InvariantCulture) + " " +
        "S " + pathXYValues[2, 0].ToString(CultureInfo.InvariantCulture) + " " + pathXYValues[2, 1].ToString(CultureInfo.InvariantCulture) + " " + x.ToString(CultureInfo.InvariantCulture) + " " + y.ToString(CultureInfo.InvariantCulture) + " " +
        "S " + pathXYValues[3, 0].ToString(CultureInfo.InvariantCulture) + " " + pathXYValues[3, 1].ToString(CultureInfo.InvariantCulture) + " " + thridDestOrig.ToString(CultureInfo.InvariantCulture) + " " + fiveDestOrig.ToString(CultureInfo.InvariantCulture) + " " +
        "S " + pathXYValues[4, 0].ToString(CultureInfo.InvariantCulture) + " " + pathXYValues[4, 1].ToString(CultureInfo.InvariantCulture) + " " + destX.ToString(CultureInfo.InvariantCulture) + " " + destY.ToString(CultureInfo.InvariantCulture);
            #endregion
            DataGeometry = Geometry.Parse(pathMG);
        }

    }
}
