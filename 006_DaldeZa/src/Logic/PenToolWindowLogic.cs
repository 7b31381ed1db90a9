/*
 * Geometry and image helpers for pen drawing. The span builders describe a brush footprint as
 * horizontal runs in PointAllDto, with StY equal to EdY and the run going from StX to EdX.
 * getBoxByTowPoint covers the band between two points, and getEllese covers a filled circle
 * centred on the origin. The image builders render ink strokes to one transparent bitmap the size
 * of the canvas and cut it into a cutRow by cutColumn grid of tiles in row-major order. Each tile
 * is then merged with the background and mask at the same index through createSubImage, and every
 * render goes through convertBitMapImage at 96 DPI.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Newtonsoft.Json;

namespace DaldeZa.Logic
{
    class PenToolWindowLogic
    {
        /// <summary>
        /// This converts polar values to Cartesian offsets from the origin. The two sign factors on
        /// each axis multiply to 1, so X is cos(radian)*distance and Y is sin(radian)*distance with
        /// their signs kept. For example, radian π and distance 2 give (-2, about 0).
        /// </summary>
        public static System.Windows.Point getPointByRadianDistance(double radian, double distance)
        {
            System.Windows.Point resultPoint = new Point();
            var wkX = Math.Cos(radian) * distance;
            resultPoint.X = wkX * (wkX >= 0 ? 1 : -1) * (wkX >= 0 ? 1 : -1);
            wkX = Math.Sin(radian) * distance;
            resultPoint.Y = wkX * (wkX >= 0 ? 1 : -1) * (wkX >= 0 ? 1 : -1);
            return resultPoint;
        }

        /// <summary>
        /// Converts degrees to radians; 180 gives π.
        /// </summary>
        public static double angleToRadian(double angle)
        {
            return (angle / 180) * Math.PI;
        }

        /// <summary>
        /// Converts radians to degrees; π gives 180.
        /// </summary>
        public static double radianToAngle(double radian)
        {
            return radian * 180 / Math.PI;
        }

        /// <summary>
        /// Math.Atan2 gives the direction from start to end in the range -π to π. Screen Y grows
        /// downward, so an end point below the start gives a positive angle.
        /// </summary>
        public static double getRadianByTowPoint(double stX, double stY, double edX, double edY)
        {
            return Math.Atan2(edY - stY, edX - stX); ;
        }

        /// <summary>
        /// The method returns one horizontal run per row. Straight vertical and horizontal moves
        /// are handled directly, and any other move is filled row by row as a rotated rectangle.
        /// pointSize/2 is integer division, so an odd size such as 5 gives a half-width of 2.
        /// </summary>
        public static List<Dto.PointAllDto>  getBoxByTowPoint(System.Windows.Point prev, System.Windows.Point current, int pointSize) {
            List<Dto.PointAllDto> resultList = new List<Dto.PointAllDto>();
            // For a vertical move, runs go from the smaller Y up to but not including the larger
            // one, each spanning pointSize/2 either side of X. Two equal points give an empty
            // list.
            if (prev.X == current.X) {
                if(prev.Y < current.Y)
                {
                    for(double racher = prev.Y; racher < current.Y; racher++)
                    {
                        Dto.PointAllDto pointDto = new Dto.PointAllDto();
                        pointDto.StX = prev.X - pointSize/2;
                        pointDto.StY = racher;
                        pointDto.EdX = prev.X + pointSize/2;
                        pointDto.EdY = racher;
                        resultList.Add(pointDto);
                    }
                }
                else
                {
                    for (double racher = current.Y; racher < prev.Y; racher++)
                    {
                        Dto.PointAllDto pointDto = new Dto.PointAllDto();
                        pointDto.StX = current.X - pointSize / 2;
                        pointDto.StY = racher;
                        pointDto.EdX = current.X + pointSize / 2;
                        pointDto.EdY = racher;
                        resultList.Add(pointDto);
                    }
                }
            }
            else if (prev.Y == current.Y) {
                // For a horizontal move, there is one run for each row from Y - pointSize/2 up to
                // but not including Y + pointSize/2, going from the smaller X to the larger. With
                // pointSize 4 and Y 10 that is rows 8 to 11.
                if (prev.X < current.X)
                {
                    for (double racher = prev.Y - pointSize / 2; racher < prev.Y + pointSize/2; racher++)
                    {
                        Dto.PointAllDto pointDto = new Dto.PointAllDto();
                        pointDto.StX = prev.X;
                        pointDto.StY = racher;
                        pointDto.EdX = current.X;
                        pointDto.EdY = racher;
                        resultList.Add(pointDto);
                    }
                }
                else
                {
                    for (double racher = current.Y - pointSize / 2; racher < current.Y + pointSize / 2; racher++)
                    {
                        Dto.PointAllDto pointDto = new Dto.PointAllDto();
                        pointDto.StX = current.X;
                        pointDto.StY = racher;
                        pointDto.EdX = prev.X;
                        pointDto.EdY = racher;
                        resultList.Add(pointDto);
                    }
                }
            }
            else
            {
                // The direction of travel is turned by 90 degrees to get the direction across the
                // line. For prev (0,0) and current (10,10) the travel angle is 45 degrees, which
                // becomes 135.
                var radian = getRadianByTowPoint(prev.X, prev.Y, current.X, current.Y);
                radian = angleToRadian(radianToAngle(radian) + 90);
                // This is the half-width offset across the line. With pointSize 4 it is about
                // (-1.41, 1.41) for the example above.
                var wkPoint = getPointByRadianDistance(radian, pointSize / 2);

                // These are the four corners of the rectangle around the segment, pushed out by
                // that offset on each side.
                Point stPoint = new Point(prev.X + wkPoint.X, prev.Y + wkPoint.Y);
                Point stPoint2 = new Point(prev.X - wkPoint.X, prev.Y - wkPoint.Y);
                Point edPoint = new Point(current.X - wkPoint.X, current.Y - wkPoint.Y);
                Point edPoint2 = new Point(current.X + wkPoint.X, current.Y + wkPoint.Y);

                Point minYPoint = stPoint;
                Point minXPoint = stPoint;
                Point maxYPoint = stPoint;
                Point maxXPoint = stPoint;

                List<System.Windows.Point> wkList = new List<Point>()
                {
                    stPoint,
                    stPoint2,
                    edPoint,
                    edPoint2
                };

                // The loop finds the top, leftmost, bottom and rightmost corners. Only strict
                // comparisons replace a corner, so on ties the earlier corner in the list is kept.
                foreach(var point in wkList)
                {
                    if(minYPoint.Y > point.Y)
                    {
                        minYPoint = point;
                    }
                    if (minXPoint.X > point.X)
                    {
                        minXPoint = point;
                    }
                    if (maxYPoint.Y < point.Y)
                    {
                        maxYPoint = point;
                    }
                    if (maxXPoint.X < point.X)
                    {
                        maxXPoint = point;
                    }
                }

                // These are the row counts of the two left-edge pieces: from the top corner down
                // to the leftmost corner, then from the leftmost corner down to the bottom.
                double st2ed2_maxYAndminY = minXPoint.Y - minYPoint.Y;
                double st2ed2_minYAndmaxY = maxYPoint.Y - minXPoint.Y;
                double st2ed2_maxXAndminY = 0;
                // This is the X step per row along the edge from the top corner to the leftmost
                // corner, and it is subtracted below. It is 0 when the two corners share an X, and
                // the raw X difference when that edge spans no rows.
                if(minXPoint.X == minYPoint.X)
                {
                    st2ed2_maxXAndminY = 0;
                }
                else if(st2ed2_maxYAndminY == 0)
                {
                    st2ed2_maxXAndminY = minXPoint.X - minYPoint.X;
                }
                else
                {
                    st2ed2_maxXAndminY = (minYPoint.X - minXPoint.X) / st2ed2_maxYAndminY;
                }
                // This is the X step per row from the top corner toward the rightmost corner,
                // divided by the row count of the leftmost-to-bottom edge. In a rectangle those
                // two edges are parallel, so both use this step.
                double st2ed2_minYAndmaxX = 0;
                if (minYPoint.Y == maxXPoint.Y)
                {
                    st2ed2_minYAndmaxX = 0;
                }
                else if (st2ed2_minYAndmaxY == 0)
                {
                    st2ed2_minYAndmaxX = maxXPoint.X - minYPoint.X;
                }
                else
                {
                    st2ed2_minYAndmaxX = (maxXPoint.X - minYPoint.X) / st2ed2_minYAndmaxY;
                }

                Dto.PointAllDto wkDto = new Dto.PointAllDto();
                // Rows are added top to bottom with only StX and StY set. The loops run while y is
                // below a possibly fractional count, so a count of 2.5 gives y 0, 1 and 2, and
                // each X and Y is floored to a whole pixel.
                for (int y = 0; y < st2ed2_maxYAndminY; y++) {
                    wkDto = new Dto.PointAllDto();
                    wkDto.StX = (int)Math.Floor(minYPoint.X - st2ed2_maxXAndminY * y);
                    wkDto.StY = (int)Math.Floor(minYPoint.Y + y);
                    wkDto.EdY = wkDto.StY;
                    resultList.Add(wkDto);
                }

                for (int y = 0; y < st2ed2_minYAndmaxY; y++)
                {
                    wkDto = new Dto.PointAllDto();
                    wkDto.StX = (int)Math.Floor(minXPoint.X + st2ed2_minYAndmaxX * y);
                    wkDto.StY = (int)Math.Floor(minXPoint.Y + y);
                    wkDto.EdY = wkDto.StY;
                    resultList.Add(wkDto);
                }

                // A second pass fills EdX in the same row order, first along the top-to-rightmost
                // edge and then back from the rightmost corner. Its two loops walk the
                // leftmost-to-bottom count and then the top-to-leftmost count, so together they
                // cover as many rows as were added above.
                var edIndex = 0;
                for (int y = 0; y < st2ed2_minYAndmaxY; y++)
                {
                    resultList[edIndex].EdX = (int)Math.Floor(minYPoint.X + st2ed2_minYAndmaxX * y);
                    edIndex += 1;
                }

                for (int y = 0; y < st2ed2_maxYAndminY; y++)
                {
                    resultList[edIndex].EdX = (int)Math.Floor(maxXPoint.X - st2ed2_maxXAndminY * y);
                    edIndex += 1;
                }
            }
            return resultList;
        }
        /// <summary>
        /// This builds the runs of a filled circle of radius pointSize/2, using integer division,
        /// centred on (0,0). The top half is traced by stepping the angle one degree at a time from
        /// -90, a centre row is added, and then the top rows are mirrored below.
        /// </summary>
        public static List<Dto.PointAllDto> getEllese(int pointSize)
        {
            List<Dto.PointAllDto> resultList = new List<Dto.PointAllDto>();
            Dto.PointAllDto wkDao = new Dto.PointAllDto();
            List<int> wkAngleList = new List<int>();
            pointSize = pointSize / 2;
            // wkY is the row being collected. At -90 degrees y equals -radius, so the first sample
            // belongs to that row and the sample list is not empty when a row is closed.
            var wkY = -pointSize;
            for (var angle = -90; angle <=0 || wkY != 0; angle ++){
                var radian = angleToRadian(angle);
                var x = (int)Math.Floor(Math.Cos(radian) * pointSize + 0);
                var y = (int)Math.Floor(Math.Sin(radian) * pointSize + 0);
                // When y moves to a new row, the finished row is emitted from its first sample,
                // giving a run from -x to x. The loop keeps going until the row that reaches 0 has
                // been closed.
                if(y != wkY)
                {
                    var wkRow = (int)Math.Ceiling((decimal)wkAngleList.Count / 2);
                    wkDao = new Dto.PointAllDto();
                    wkDao.StX = -wkAngleList[0];
                    wkDao.EdX = wkAngleList[0];
                    wkDao.StY = wkAngleList[1];
                    wkDao.EdY = wkAngleList[1];
                    resultList.Add(wkDao);
                    wkAngleList.Clear();
                    wkY++;
                }
                wkAngleList.Add(x);
                wkAngleList.Add(y);
            }

            // The centre row spans the full diameter, from -radius to radius. For example,
            // pointSize 4 gives radius 2 and rows y -2 (0 to 0), -1 (-1 to 1) and 0 (-2 to 2). A
            // pointSize of 0 or 1 gives radius 0 and only this run.
            wkDao = new Dto.PointAllDto();
            wkDao.StX = -pointSize;
            wkDao.EdX = pointSize;
            wkDao.StY = 0;
            wkDao.EdY = 0;
            resultList.Add(wkDao);

            // The loop starts at Count - 2 so the centre row is not copied. Walking backward adds
            // the mirrored rows from y 1 outward, which in the example gives 1 (-1 to 1) and 2 (0
            // to 0).
            for(var index = resultList.Count - 2; 0 <= index; index--)
            {
                wkDao = new Dto.PointAllDto();
                wkDao.StX = resultList[index].StX;
                wkDao.EdX = resultList[index].EdX;
                wkDao.StY = -resultList[index].StY;
                wkDao.EdY = -resultList[index].EdY;
                resultList.Add(wkDao);
            }
            return resultList;
        }

        /// <summary>
        /// Each tile's background and mask are picked by the tile's row-major index, so a non-empty
        /// list must hold at least cutRow * cutColumn images. A null or empty list leaves that
        /// layer out.
        /// </summary>
        public static List<ImageSource> getImages
            (Size windowSize,
             System.Windows.Ink.StrokeCollection strokeList,
             List<ImageSource> mask,
             List<ImageSource> backGround,
             int cutRow,
             int cutColumn)
        {
            Rect canvasSize = new Rect(windowSize);
            var length = cutRow * cutColumn;
            // Tile sizes can be fractional. A 1000 by 600 window cut into 2 rows and 3 columns
            // gives tiles of about 333.33 by 300, which cutEraserImage floors.
            double width = (double)(canvasSize.Width / cutColumn);
            double height = (double)(canvasSize.Height / cutRow);
            Rect subRect = new Rect(new Size(width, height));


            

            DrawingVisual drawingVisual = new DrawingVisual();
            DrawingContext drawingContext = drawingVisual.RenderOpen();
            drawingContext.DrawRectangle(new SolidColorBrush(Colors.Transparent), null, canvasSize);
            strokeList.Draw(drawingContext);
            drawingContext.Close();

            var wkMergeImage = convertBitMapImage(drawingVisual, canvasSize);

            int cutHeadRow = 0;
            int cutHeadColumn = 0;
            List<ImageSource> reSultList = new List<ImageSource>();
            // Tiles are produced row by row, and the column counter wraps to 0 and the row
            // advances after cutColumn tiles. For example, 2 by 3 gives (0,0), (0,1), (0,2),
            // (1,0), (1,1), (1,2).
            for (int count = 0; count < length; count++)
            {
                ImageSource backGroundImage = null;
                ImageSource maskImage = null;
                ImageSource cutStokeImage = cutEraserImage(wkMergeImage, height, width, cutHeadRow, cutHeadColumn);
                if (backGround != null && backGround.Count > 0)
                {
                    backGroundImage = backGround[count];
                }
                if (mask != null && mask.Count > 0)
                {
                    maskImage = mask[count];
                }
                reSultList.Add(createSubImage(backGroundImage, maskImage, cutStokeImage, subRect));

                cutHeadColumn += 1;
                if (cutHeadColumn == cutColumn)
                {
                    cutHeadColumn = 0;
                    cutHeadRow += 1;
                }
            }

            return reSultList;
        }

        /// <summary>
        /// The opacity mask is pushed before anything is drawn so it applies to both layers. The
        /// background goes down first and the strokes go on top, both stretched to rec, and the
        /// result is rendered at rec's size.
        /// </summary>
        private static ImageSource createSubImage(ImageSource bg, ImageSource mask, ImageSource strokes, Rect rec) {
            DrawingVisual dv = new DrawingVisual();
            DrawingContext ctx = dv.RenderOpen();
            if (mask != null && mask != null)
            {
                // 同じサイズの２枚のイメージのピクセルの透明度を掛け算で合わせる
                ctx.PushOpacityMask(new ImageBrush(mask));
            }
            if (bg != null)
            {
                ctx.DrawRectangle(new ImageBrush(bg), null, rec);
            }
            if (strokes != null)
            {
                ctx.DrawRectangle(new ImageBrush(strokes), null, rec);
            }
            ctx.Close();
            return convertBitMapImage(dv, rec);
        }

        /// <summary>
        /// This crops one tile. The top-left corner is the floored fractional offset and the size
        /// is the floored tile size, so a tile width of 333.33 at column 2 gives x 666 and width
        /// 333. If the rectangle would run past the bitmap's width or height, its size is shortened
        /// to end at the edge.
        /// </summary>
        private static ImageSource cutEraserImage(BitmapImage bit, double height, double width, int row, int column) {
            int topX = 0;
            int topY = 0;
            //いったん全体の左上をきめる
            topX = (int)Math.Floor(width * column);
            topY = (int)Math.Floor(height * row);
            //次に左上から右、下を計算して丸める
            int widthSize = (int)Math.Floor(width);
            int heightSize = (int)Math.Floor(height);
            if ((int)Math.Floor(bit.Width) < topX + widthSize) {
                widthSize -= ((topX + widthSize) - (int)Math.Floor(bit.Width));
            }
            if ((int)Math.Floor(bit.Height) < topY + heightSize)
            {
                heightSize -= ((topY + heightSize) - (int)Math.Floor(bit.Height));
            }
            return new CroppedBitmap(bit, new Int32Rect(topX, topY, widthSize, heightSize));
        }

        /// <summary>
        /// This uses the same tiling as getImages, but the strokes come as a list and each mask
        /// arrives as raw pixel bytes.
        /// </summary>
        public static List<ImageSource> getImageBackGroundStrokeMask
            (List<System.Windows.Ink.Stroke> strokeList, 
             List<byte[]> mask,
             List<ImageSource> backGround,
             Size canvasSize,
             int cutRow,
             int cutColumn) {
            Rect canvasRectSize = new Rect(canvasSize);
            double width = (double)(canvasRectSize.Width / cutColumn);
            double height = (double)(canvasRectSize.Height / cutRow);
            Rect subRect = new Rect(new Size(width, height));

            DrawingVisual drawingVisual = new DrawingVisual();
            DrawingContext drawingContext = drawingVisual.RenderOpen();
            drawingContext.PushTransform(new TranslateTransform(-canvasRectSize.X, -canvasRectSize.Y));
            drawingContext.DrawRectangle(new SolidColorBrush(Colors.Transparent), null, canvasRectSize);
            //キャンバスにStrokeを描写
            if (strokeList != null) {
                // Strokes are drawn from the end of the list to the start, so strokes earlier in
                // the list land on top of later ones.
                for (var count = strokeList.Count - 1; count >= 0; count--)
                {
                    //マスクのみの生徒さん練習画面だと張り付いてない紙の後ろに絵が書けてしまうことをAdornerなしに修正
                    strokeList[count].Draw(drawingContext);
                }
            }
            drawingContext.Close();

            var wkMergeImage = convertBitMapImage(drawingVisual, canvasRectSize);

            
            List<ImageSource> reSultList = new List<ImageSource>();
            for (int row = 0; row < cutRow; row++)
            {
                for (int column = 0; column < cutColumn; column++)
                {
                    ImageSource backGroundImage = null;
                    ImageSource maskImage = null;
                    ImageSource cutStokeImage = cutEraserImage(wkMergeImage, height, width, row, column);

                    if (backGround != null && backGround.Count > 0)
                    {
                        // The index row * cutColumn + column follows the row-major order of the
                        // tiles, so the background and mask lists must be laid out the same way.
                        backGroundImage = backGround[(row * cutColumn) + column];
                    }
                    if (mask != null && mask.Count > 0)
                    {
                        // Mask bytes are read as 96-DPI Bgra32 pixels, floor(width) by
                        // floor(height), with a stride of (int)width * 4 bytes. A 320 by 240 tile
                        // needs 1,280 bytes per row and 307,200 bytes in all.
                        maskImage =
                            BitmapSource.Create(
                                (int)Math.Floor(width),
                                (int)Math.Floor(height),
                                96, 96,
                                PixelFormats.Bgra32,
                                null,
                                mask[(row * cutColumn) + column],
                                (int)width* 4);
                    }
                    reSultList.Add(createSubImage(backGroundImage, maskImage, cutStokeImage, subRect));
                }
            }

            return reSultList;
        }

        /// <summary>
        /// This renders the visual into a bitmap of the truncated rect size at 96 DPI, encodes it
        /// as PNG and decodes that into a BitmapImage. OnLoad makes the image read all its data
        /// during EndInit, which is why the memory stream can be closed right after.
        /// </summary>
        private static BitmapImage convertBitMapImage(DrawingVisual dv, Rect rectBounds)
        {
            try
            {
                RenderTargetBitmap Bitmap = new RenderTargetBitmap((int)rectBounds.Width, (int)rectBounds.Height, 96, 96, PixelFormats.Default);
                Bitmap.Render(dv);

                BitmapEncoder encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(Bitmap));

                var resultImage = new BitmapImage();
                using (var memoryStream = new System.IO.MemoryStream())
                {
                    encoder.Save(memoryStream);
                    memoryStream.Seek(0, System.IO.SeekOrigin.Begin);
                    resultImage.BeginInit();
                    resultImage.CacheOption = BitmapCacheOption.OnLoad;
                    resultImage.CreateOptions = BitmapCreateOptions.None;
                    resultImage.StreamSource = memoryStream;
                    resultImage.EndInit();
                    memoryStream.Close();
                }
                return resultImage;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            
        }
    }
}
