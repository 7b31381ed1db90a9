/*
 * Field-only holders: one history entry records the kind of pen action with its stroke, eraser
 * mask bytes and list of background images, and the other holds start and end coordinates.
 */
using DaldeZa.Common.Constants.Enum;
using System.Collections.Generic;
using System.Windows.Ink;
using System.Windows.Media;

namespace DaldeZa.Dto
{
    class PenHistoryDto
    {
        //手書き履歴を表すENUM
        public PenHistoryKindEnum penkind;
        //ペンで書かれた線
        public Stroke penStroke;
        //消しゴムマスク
        public byte[] maskByte;
        public List<ImageSource> backGround;
    }
    class PointAllDto
    {
        //始点座標
        public double StX;
        public double StY;
        //終点座標
        public double EdX;
        public double EdY;
    }
}
