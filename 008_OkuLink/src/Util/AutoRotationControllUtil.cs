/*
 * Wraps the Windows User32 functions that read and set the display auto-rotation preference and
 * exposes them as two static methods. The enum values 1, 2, 4 and 8 are separate bits, as the
 * native API defines them, and are passed to and from the native calls unchanged. GetRotation
 * turns a failed read into the NONE value. SetRotation hands the native success flag straight back
 * to the caller.
 */
using System.Runtime.InteropServices;

namespace OkuLink.Util
{
    public class AutoRotationControllUtil
    {   
        /// <summary>
        /// ORIENTATION_PREFERENCE列挙型定義
        /// </summary>
        public enum ORIENTATION_PREFERENCE
        {
            /// <summary>
            /// 回転なし
            /// </summary>
            ORIENTATION_PREFERENCE_NONE = 0,
            /// <summary>
            /// 横向き
            /// </summary>
            ORIENTATION_PREFERENCE_LANDSCAPE = 1,
            /// <summary>
            /// 縦向き
            /// </summary>
            ORIENTATION_PREFERENCE_PORTRAIT = 2,
            /// <summary>
            /// 横向き(反転)
            /// </summary>
            ORIENTATION_PREFERENCE_LANDSCAPE_FLIPPED = 4,
            /// <summary>
            /// 縦向き(反転)
            /// </summary>
            ORIENTATION_PREFERENCE_PORTRAIT_FLIPPED = 8
        } 

        #region User32組込関数呼出し
        /// <summary>
        /// 回転向きを取得
        /// </summary>
        /// <param name="pOrientation">向き</param>
        /// <returns>判別結果</returns>
        [DllImport("User32.dll")]
        static extern bool GetDisplayAutoRotationPreferences(out ORIENTATION_PREFERENCE pOrientation);

        /// <summary>
        /// 回転向きを設定
        /// </summary>
        /// <param name="orientation">向き</param>
        /// <returns>判別結果</returns>
        [DllImport("User32.dll")]
        static extern bool SetDisplayAutoRotationPreferences(ORIENTATION_PREFERENCE orientation);
        #endregion

        #region public メソッド】
        /// <summary>
        /// 画面回転の向きを取得
        /// </summary>
        /// <returns>画面回転の向き</returns>
        public static ORIENTATION_PREFERENCE GetRotation()
        {
            // Left unassigned here because the out parameter makes the native call write it before
            // it is read.
            ORIENTATION_PREFERENCE orientation;

            //失敗した場合は回転なしで返却
            if (!GetDisplayAutoRotationPreferences(out orientation))
            {
                // After a failed call the out value is not meaningful, so NONE is returned
                // instead; callers cannot tell this failure apart from a real NONE preference.
                return ORIENTATION_PREFERENCE.ORIENTATION_PREFERENCE_NONE;
            }

            return orientation;
        }

        /// <summary>
        ///画面回転の向きを設定
        /// </summary>
        /// <param name="orientation">設定する画面回転の向き</param>
        /// <returns>画面回転可否</returns>
        public static bool SetRotation(ORIENTATION_PREFERENCE orientation)
        {
            // True when Windows accepted the preference, false otherwise; no exception is raised
            // on failure.
            return SetDisplayAutoRotationPreferences(orientation);
        }
        #endregion
    }
}
