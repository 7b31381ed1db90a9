using System;

namespace OkuLink.Utility.Camera.Exception
{
    #region CamException
    /// <summary>
    /// ロボカメクラスから派生した独自例外です。
    /// </summary>
    class CamException : System.Exception
    {
        #region コンストラクタ
        /// <summary>
        /// CamExceptionインスタンスを初期化します。
        /// </summary>
        public CamException()
        {
        }

        /// <summary>
        /// 指定した例外に、指定した文字列をメッセージとして含む CamExceptionインスタンスを初期化します。
        /// </summary>
        /// <param name="message">エラーを説明するメッセージ</param>
        public CamException(string message)
            : base(message)
        {
        }
        #endregion
    }
    #endregion
}
