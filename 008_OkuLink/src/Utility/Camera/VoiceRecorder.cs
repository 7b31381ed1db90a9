/*
 * Records mono audio through Windows MCI command strings and saves it to a file. A single lazily
 * created instance holds the recording flag. StartRecord opens, configures and starts an MCI
 * waveaudio device aliased Rec. StopRecord stops that device, saves to the given path and closes
 * it. A start while already recording is logged and ignored, and a stop without a recording does
 * nothing.
 */
using log4net;
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;

namespace OkuLink.Utility.Camera {
    class VoiceRecorder {

        #region 定数
        /// <summary>
        /// ロガー
        /// </summary>
        private static readonly ILog LOGGER = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        #endregion

        /// <summary>
        /// Shared instance, created on the first GetInstance call.
        /// </summary>
        private static VoiceRecorder INSTANCE;

        /// <summary>
        /// 録音状態
        /// </summary>
        private bool isRecording;

        #region APIの取り込みとかstatic周りとか
        /// <summary>
        /// APIの取り込み
        /// </summary>
        [DllImport("winmm.dll", EntryPoint="mciSendString")]
        private static extern int mciSendString(
                String command,
                StringBuilder buf,
                int bufsize,
                IntPtr hwndCallback);
        #endregion


        /// <summary>
        /// コンストラクタ
        /// </summary>
        private VoiceRecorder() {
            isRecording = false;
        }

        /// <summary>
        /// シングルトンインスタンス取得メソッド
        /// </summary>
        /// <returns>シングルトン錠インスタンス</returns>
        public static VoiceRecorder GetInstance() {
            if (INSTANCE == null) {
                INSTANCE = new VoiceRecorder();
            }
            return INSTANCE;
        }

        /// <summary>
        /// 録音要求
        /// </summary>
        public void StartRecord() {
            // Prevents opening the Rec alias a second time while it is still open.
            if (isRecording) {
                LOGGER.Error("録音中に新たな録音要求が発生された。");
                return;
            }

            int channels = 1;
            int bitsPerSample = 16;
            int samplesPerSec = 16000;
            // For 1 channel at 16 bits, blockAlign is 1 * 16 / 8 = 2 bytes per frame, and
            // bytesPerSec is 2 * 16000 = 32000.
            int blockAlign = channels * bitsPerSample / 8;
            int bytesPerSec = blockAlign * samplesPerSec;

            // Builds "channels 1 samplespersec 16000 bytespersec 32000 alignment 2 bitspersample
            // 16" for the set command.
            StringBuilder format = new StringBuilder();
            format.Append("channels");
            format.Append(" ");
            format.Append(channels);
            format.Append(" ");
            format.Append("samplespersec");
            format.Append(" ");
            format.Append(samplesPerSec);
            format.Append(" ");
            format.Append("bytespersec");
            format.Append(" ");
            format.Append(bytesPerSec);
            format.Append(" ");
            format.Append("alignment");
            format.Append(" ");
            format.Append(blockAlign);
            format.Append(" ");
            format.Append("bitspersample");
            format.Append(" ");
            format.Append(bitsPerSample);

            // The alias Rec ties the later set, record, stop, save and close commands to this one
            // device.
            mciSendString("open new type waveaudio alias Rec", null, 0, IntPtr.Zero);
            mciSendString("set Rec " + format.ToString(), null, 0, IntPtr.Zero);
            mciSendString("record Rec", null, 0, IntPtr.Zero);//録音開始

            //録音中状態へ移行
            isRecording = true;
        }

        /// <summary>
        /// 録音停止
        /// </summary>
        public void StopRecord(string fileName) {
            if (!isRecording) {
                return;
            }

            // Cleared before the MCI calls so that a later StartRecord can open the alias again.
            isRecording = false;

            mciSendString("stop Rec", null, 0, IntPtr.Zero);//録音中止
            // A null path becomes empty, and double quotes are removed because the path is wrapped
            // in quotes inside the command string.
            mciSendString("save Rec \"" + (fileName ?? string.Empty).Replace("\"", string.Empty) + "\"", null, 0, IntPtr.Zero);//ファイル保存
            mciSendString("close Rec", null, 0, IntPtr.Zero);//閉じる
        }
    }
}
