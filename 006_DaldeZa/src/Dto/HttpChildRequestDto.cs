/*
 * Reads the screen-sharing and monitoring flags out of a dictionary of request parameters.
 */
using System;
using System.Collections.Generic;

namespace DaldeZa.dto
{
    public class HttpChildRequestDto
    {
        /// <summary>
        /// 画面共有の共有有無をチェックする
        /// </summary>
        public const string PRM_NAME_SCREEN_SHARING_FLG = "screenSharingFlg";

        /// <summary>
        /// 画面共有の監視権限をチェックする
        /// </summary>
        public const string PRM_NAME_SCREEN_MONITORING_FLG = "monitoringFlg";

        /// <summary>
        /// 画面共有の共有有無
        /// </summary>
        public bool screenSharingFlg;

        /// <summary>
        /// 監視権限
        /// </summary>
        public bool monitoringFlg;

        /// <summary>
        /// クエリパラメータに隣席児童PC起動用の情報を持つ場合外部要求の対象パラメータとして保持する
        /// true の場合隣席PCの設定
        /// </summary>
        public HttpChildRequestDto(Dictionary<String, String> dictionary)
        {
            // Throws KeyNotFoundException if either key is missing, and FormatException unless the
            // text is a boolean word; bool.Parse ignores case and surrounding spaces, so "True"
            // parses but "1" does not.
            screenSharingFlg = bool.Parse(dictionary[PRM_NAME_SCREEN_SHARING_FLG]);
            monitoringFlg = bool.Parse(dictionary[PRM_NAME_SCREEN_MONITORING_FLG]);
        }
    }
}
