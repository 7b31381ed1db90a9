/*
 * Geometry and rendering helpers for the pen tool window. getBoxByTowPoint and getEllese turn a
 * stroke segment or a round pen tip into lists of horizontal spans, PointAllDto rows whose StY
 * equals EdY, using the angle helpers to find the corners of a slanted segment. getImage and
 * getImageBackGroundStrokeMask draw an optional opacity mask, a background and ink strokes into a
 * DrawingVisual and hand it to convertBitMapImage, which renders it and returns a PNG-backed
 * BitmapImage.
 */
using OkuLink.Utility.FlashWebBrowserMenu.Dto;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace OkuLink.Utility.FlashWebBrowserMenu.Logic
{
    /// <summary>
    /// ペンツールウィンドウで使用するパラメーターを管理
    /// </summary>
    class PenToolWindowLogic
    {
        /// <summary>
        /// Multiplying by the sign twice leaves tmp unchanged, so X is cos(radian)*distance and Y
        /// is sin(radian)*distance with their signs kept; radian pi/2 and distance 5 give about (0,
        /// 5).
        /// </summary>
        public static Point getPointByRadianDistance(double radian, double distance)
        {
            Point channelPoint = new Point();
            double tmp = Math.Cos(radian) * distance;
            channelPoint.X = tmp * (tmp >= 0 ? 1 : -1) * (tmp >= 0 ? 1 : -1);
            tmp = Math.Sin(radian) * distance;
            channelPoint.Y = tmp * (tmp >= 0 ? 1 : -1) * (tmp >= 0 ? 1 : -1);
            return channelPoint;
        }

        public static double angleToRadian(double angle)
        { return (angle / 180) * Math.PI; }
        public static double radianToAngle(double radian)
        { return (radian * 180) / Math.PI; }

        /// <summary>
        /// Atan2 keeps the quadrant, so (0,0) to (10,10) gives pi/4 and (0,0) to (-10,0) gives pi.
        /// </summary>
        public static double getRadianByTowPoint(double stX, double stY, double edX, double edY)
        {
            return Math.Atan2(edY - stY, edX - stX);
        }

        /// <summary>
        /// strockを設定可能な範囲のリストを作成
        /// </summary>
        /// <param name="prev"></param>
        /// <param name="current"></param>
        /// <param name="pointSize"></param>
        /// <returns></returns>
        public static List<PointAllDto> getBoxByTowPoint(Point prev, Point current, int pointSize)
        {
            // Each returned row is a span from StX to EdX at height StY; the three branches cover
            // vertical, horizontal and slanted segments. pointSize / 2 is integer division, so
            // size 5 gives a half-width of 2.
            List<PointAllDto> rtnList = new List<PointAllDto>();
            // Vertical segment: one row per whole y step from the smaller y up to but not
            // including the larger, centred on the shared x; (100,50) to (100,53) with size 10
            // gives rows 50, 51 and 52 from x 95 to 105. Equal points land here and give an empty
            // list.
            if (prev.X == current.X)
            {   //縦方向
                if (prev.Y < current.Y)
                {
                    for (double i = prev.Y; i < current.Y; i++)
                    {
                        PointAllDto tmp = new PointAllDto();
                        tmp.StX = prev.X - pointSize / 2;
                        tmp.StY = i;
                        tmp.EdX = prev.X + pointSize / 2;
                        tmp.EdY = i;
                        rtnList.Add(tmp);
                    }
                }
                else
                {
                    for (double i = current.Y; i < prev.Y; i++)
                    {
                        PointAllDto tmp = new PointAllDto();
                        tmp.StX = current.X - pointSize / 2;
                        tmp.StY = i;
                        tmp.EdX = current.X + pointSize / 2;
                        tmp.EdY = i;
                        rtnList.Add(tmp);
                    }
                }
            }
            else if (prev.Y == current.Y)
            {   //横方向
                // Horizontal segment: thickness goes along y instead, giving rows from y - half to
                // y + half - 1 (y-5 to y+4 for size 10), each spanning from the smaller x to the
                // larger.
                if (prev.X < current.X)
                {
                    for (double i = prev.Y - pointSize / 2; i < prev.Y + (pointSize / 2); i++)
                    {
                        PointAllDto tmp = new PointAllDto();
                        tmp.StX = prev.X;
                        tmp.StY = i;
                        tmp.EdX = current.X;
                        tmp.EdY = i;
                        rtnList.Add(tmp);
                    }
                }
                else
                {
                    for (double i = current.Y - pointSize / 2; i < current.Y + (pointSize / 2); i++)
                    {
                        PointAllDto tmp = new PointAllDto();
                        tmp.StX = current.X;
                        tmp.StY = i;
                        tmp.EdX = prev.X;
                        tmp.EdY = i;
                        rtnList.Add(tmp);
                    }
                }
            }
            else
            {
                //線と垂直長さ分下にズラした位置（直角位置）を求める
                var depVertical = getPointByRadianDistance(angleToRadian(radianToAngle(getRadianByTowPoint(prev.X, prev.Y, current.X, current.Y)) + (double)90), pointSize / 2);
                //4点を求める
                Point p8 = new Point(prev.X + depVertical.X,   prev.Y + depVertical.Y);
                // The perpendicular offset, half the pen size turned 90 degrees from the segment,
                // is added to and subtracted from both ends to give the rectangle's corners; (0,0)
                // to (10,10) with size 10 gives about (-3.54,3.54), (3.54,-3.54), (13.54,6.46) and
                // (6.46,13.54).
                Point p7 = new Point(prev.X - depVertical.X,   prev.Y - depVertical.Y);
                Point p6 = new Point(current.X - depVertical.X, current.Y - depVertical.Y);
                Point p5 = new Point(current.X + depVertical.X, current.Y + depVertical.Y);
                //色ぬり範囲計算----------------
                Point minT = p8;
                // All four extremes start at p8 and the comparisons are strict, so on a tie the
                // first corner in the order p8, p7, p6, p5 is kept.
                Point minL = p8;
                Point maxB = p8;
                Point maxR = p8;

                List<Point> chTarget = new List<Point>();
                chTarget.Add(p8);
                chTarget.Add(p7);
                chTarget.Add(p6);
                chTarget.Add(p5);
                // In the example minT becomes (3.54,-3.54), minL (-3.54,3.54), maxB (6.46,13.54)
                // and maxR (13.54,6.46).
                foreach (Point p in chTarget)
                {
                    if (minT.Y > p.Y)
                    {
                        minT = p;
                    }
                    if (minL.X > p.X)
                    {
                        minL = p;
                    }
                    if (maxB.Y < p.Y)
                    {
                        maxB = p;
                    }
                    if (maxR.X < p.X)
                    {
                        maxR = p;
                    }
                }
                //①②計算
                double widthT_L = minL.Y - minT.Y;
                // widthT_L is the vertical span from the top corner to the left corner and
                // widthT_R from the left corner to the bottom; about 7.07 and 10 in the example.
                double widthT_R = maxB.Y - minL.Y;
                double tmLn_minTmaxL = 0;
                // tmLn_minTmaxL is the x shift per row along the edge from the top corner to the
                // left corner, 1.0 in the example; when widthT_L is 0 both loops that read it run
                // zero times.
                if (minL.X == minT.X)
                {
                    tmLn_minTmaxL = 0;
                }
                else
                {
                    if (widthT_L == 0)
                    {
                        tmLn_minTmaxL = minL.X - minT.X;
                    }
                    else
                    {
                        tmLn_minTmaxL = (minT.X - minL.X) / widthT_L;
                    }
                }

                double tmLn_maxLmaxB = 0;
                // tmLn_maxLmaxB is the x change per row from the top corner toward the right
                // corner, 1.0 in the example; the code uses it both for end x and for start x
                // below minL.
                if (minT.Y == maxR.Y)
                {
                    tmLn_maxLmaxB = 0;
                }
                else
                {
                    if (widthT_R == 0)
                    {
                        tmLn_maxLmaxB = maxR.X - minT.X;
                    }
                    else
                    {
                        tmLn_maxLmaxB = (maxR.X - minT.X) / widthT_R;
                    }
                }
                //線描写
                var tmpptDto = new PointAllDto();
                // Upper part: rows step down from minT.Y while start x moves left from minT.X,
                // floored to whole pixels; 8 rows in the example, since i runs 0 to 7.
                for (int i = 0; i < widthT_L; i++)
                {
                    tmpptDto = new PointAllDto();
                    tmpptDto.StX     = (int)Math.Floor(minT.X - (tmLn_minTmaxL * i));
                    tmpptDto.StY     = (int)Math.Floor(minT.Y + i) ;
                    tmpptDto.EdY     = tmpptDto.StY;
                    rtnList.Add(tmpptDto);
                }

                // Lower part continues from minL.Y with start x moving right from minL.X; 10 rows
                // in the example, so the list now holds the upper rows followed by the lower rows.
                for (int i = 0; i < widthT_R; i++)
                {
                    tmpptDto = new PointAllDto();
                    tmpptDto.StX     = (int)Math.Floor(minL.X + (tmLn_maxLmaxB * i));
                    tmpptDto.StY     = (int)Math.Floor(minL.Y + i);
                    tmpptDto.EdY     = tmpptDto.StY;
                    rtnList.Add(tmpptDto);
                }

                //横線座標設定
                var hanaseCount = 0;
                // End x is filled by list position, not by row height: the first widthT_R entries
                // take x along the edge from minT.X, the rest step back from maxB.X; together the
                // two loops visit exactly as many entries as the fill loops created.
                for (int i = 0; i < widthT_R; i++)
                {
                    rtnList[hanaseCount].EdX = (int)Math.Floor(minT.X + (tmLn_maxLmaxB * i));
                    hanaseCount++;
                }
                for (int i = 0; i < widthT_L; i++)
                {
                    rtnList[hanaseCount].EdX = (int)Math.Floor(maxB.X - (tmLn_minTmaxL * i));
                    hanaseCount++;
                }
            }
            return rtnList;
        }
        /// <summary>
        /// 円を作成
        /// </summary>
        /// <returns></returns>
        public static List<PointAllDto> getEllese(int pointSize)
        {
            // Builds a filled circle of diameter pointSize as spans centred on (0,0), stepping the
            // angle one degree at a time through the upper-left quarter and emitting a row each
            // time the floored y changes.
            List<PointAllDto> rtnList = new List<PointAllDto>();
            PointAllDto dto = new PointAllDto();
            List<int> xBuff = new List<int>();
            pointSize = pointSize / 2;
            int x;
            int y;
            // yBuff is the y of the row being gathered and advances by exactly one per emitted
            // row; the loop runs past 0 degrees until the row at y = -1 has been emitted.
            int yBuff = -pointSize;
            for (double i = -90; i <= 0 || yBuff != 0; i++)
            {
                double radian = angleToRadian(i);
                x = (int)Math.Floor(Math.Cos(radian) * pointSize + (double)0);
                y = (int)Math.Floor(Math.Sin(radian) * pointSize + (double)0);
                // The finished row uses the first point gathered for it, the one with the smallest
                // x, mirrored so StX is -x and EdX is x.
                if (y != yBuff)
                {   //Y1行毎に中心はYで左右X線
                    dto = new PointAllDto();
                    dto.StX = -xBuff[0];
                    dto.EdX = xBuff[0];
                    dto.StY = xBuff[1];
                    dto.EdY = xBuff[1];
                    rtnList.Add(dto);

                    xBuff.Clear();
                    yBuff++;
                }
                xBuff.Add(x);
                xBuff.Add(y);
            }
            // The middle row spans the full radius; the loop below mirrors each earlier row to
            // positive y in reverse, so rows run top to bottom. Size 10 gives 11 rows with
            // half-widths 0, 3, 4, 4, 4, 5, 4, 4, 4, 3, 0; size 0 gives one row from 0 to 0.
            dto = new PointAllDto();
            dto.StX = -pointSize;
            dto.EdX = pointSize;
            dto.StY = 0;
            dto.EdY = 0;
            rtnList.Add(dto);

            for (int i = rtnList.Count - 2; i >= 0; i--)
            {
                dto = new PointAllDto();
                dto.StX = rtnList[i].StX;
                dto.EdX = rtnList[i].EdX;
                dto.StY = -rtnList[i].StY;
                dto.EdY = -rtnList[i].EdY;
                rtnList.Add(dto);
            }
            return rtnList;
        }

        /// <summary>
        /// スクリーンショットの取得
        /// </summary>
        /// <returns></returns>
        public static BitmapImage getImage(Size windowSize, InkCanvas target,ImageSource mask,ImageSource backGround)
        {
            // The opacity mask is pushed before anything is drawn, so the mask image's alpha
            // limits everything drawn after it.
            Rect bounds = new Rect(windowSize);
            DrawingVisual drawingvisual        = new DrawingVisual();
            DrawingContext drawingcontext       = drawingvisual.RenderOpen();
            //マスク画像が合った場合にはマスク領域を設定
            if (mask != null)
            {
                ImageBrush backGroundMask = new ImageBrush();
                backGroundMask.ImageSource = mask;
                drawingcontext.PushOpacityMask(backGroundMask);
            }

            // bounds is built from a Size, so its X and Y are 0 and this translation leaves
            // positions unchanged.
            drawingcontext.PushTransform(new TranslateTransform(-bounds.X, -bounds.Y));
            //再描画対象を決めて描画
            if (backGround == null)
            {
                // Without a background the rectangle is filled transparent, so uncovered pixels
                // stay clear in the PNG.
                SolidColorBrush brush        = new SolidColorBrush();
                brush.Color = Colors.Transparent;
                drawingcontext.DrawRectangle(brush, null, bounds);
            }
            else
            {
                ImageBrush background = new ImageBrush();
                background.ImageSource = backGround;
                drawingcontext.DrawRectangle(background, null, bounds);
            }
            // Strokes are drawn last so they sit over the background; the context must be closed
            // before the visual can be rendered.
            target.Strokes.Draw(drawingcontext);

            drawingcontext.Close();

            return convertBitMapImage(drawingvisual,drawingcontext, bounds);
        }
        /// <summary>
        /// strock情報だけで画像を整形
        /// </summary>
        /// <param name="stropeList"></param>
        /// <param name="mask"></param>
        /// <param name="backGround"></param>
        /// <param name="canvasSize"></param>
        /// <returns></returns>
        public static BitmapImage getImageBackGroundStrokeMask(List<Stroke> stropeList , ImageSource mask, ImageSource backGround,Size canvasSize)
        {
            Rect bounds = new Rect(canvasSize);
            DrawingVisual drawingvisual = new DrawingVisual();
            DrawingContext drawingcontext = drawingvisual.RenderOpen();
            if (mask != null)
            {
                ImageBrush backGroundMask = new ImageBrush();
                backGroundMask.ImageSource = mask;
                drawingcontext.PushOpacityMask(backGroundMask);
            }
            drawingcontext.PushTransform(new TranslateTransform(-bounds.X, -bounds.Y));

            //背景描画
            if (backGround != null)
            {
                ImageBrush background = new ImageBrush();
                background.ImageSource = backGround;
                drawingcontext.DrawRectangle(background, null, bounds);
            }
            else
            {
                SolidColorBrush brush = new SolidColorBrush();
                brush.Color = Colors.Transparent;
                drawingcontext.DrawRectangle(brush, null, bounds);
            }
            //ペンログコンテキストに対してペンログのみ描画
            if (stropeList != null)
            {
                // Drawn from the last element to the first, so stropeList[0] ends up on top; a
                // null list draws only the background.
                for (int i = stropeList.Count - 1; 0 <= i; i--)
                {
                    stropeList[i].Draw(drawingcontext);
                }
            }
            drawingcontext.Close();
            return convertBitMapImage(drawingvisual, drawingcontext, bounds);
        }

        private static BitmapImage convertBitMapImage(DrawingVisual dv,DrawingContext dc,Rect rectBounds)
        {
            try { 
            // Renders at 96 DPI, so the pixel size equals the bounds in device-independent units,
            // truncated to whole pixels.
            RenderTargetBitmap rtb    = new RenderTargetBitmap((int)rectBounds.Width, (int)rectBounds.Height, 96, 96, PixelFormats.Default);
            rtb.Render(dv);
            //ビットマップにエンコード
            BitmapEncoder encoder     = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(rtb));

            using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
            {
                encoder.Save(ms);
                ms.Seek(0, System.IO.SeekOrigin.Begin);
                BitmapImage bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                // OnLoad reads the whole stream during EndInit, which is why the memory stream can
                // be closed and disposed before the image is used.
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.CreateOptions = BitmapCreateOptions.None;
                bitmapImage.StreamSource = ms;
                bitmapImage.EndInit();
                ms.Close();
                return bitmapImage;
            }
            }
            catch (Exception e)
            {
                throw e;
            }
        }
    }
}
