/*
 * Holds three static SoundPlayers, one for each embedded sound resource, and plays them
 * synchronously. Initialize must run first; it creates each player only while that player is still
 * null, so calling it again changes nothing. A play method called before Initialize throws a
 * NullReferenceException on the null player.
 */
using OkuLink.Properties;
using System.IO;
using System.Reflection;
using System.Media;
using log4net;

namespace OkuLink.Utility
{
    /// <summary>
    /// サウンド再生処理
    /// </summary>
    class SoundUtil
    {
        /// <summary>ログ出力クラス</summary>
        static ILog LOGGER = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Shared by all callers and assigned only in Initialize.
        /// </summary>
        static SoundPlayer shutterSoundPlayer = null;
        static SoundPlayer recStartSoundPlayer = null;
        static SoundPlayer recEndSoundPlayer = null;

        public static void Initialize()
        {

            if (shutterSoundPlayer == null)
            {
                shutterSoundPlayer = ShutterSoundPlayerInitialize();
            }
            if (recStartSoundPlayer == null)
            {
                recStartSoundPlayer = RecStartSoundPlayerInitialize();
            }
            if (recEndSoundPlayer == null)
            {
                recEndSoundPlayer = RecEndSoundPlayerInitialize();
            }
        }
        static SoundPlayer ShutterSoundPlayerInitialize()
        {
            return PlayerInitialize(Resources.shutter_sound);
        }

        static SoundPlayer RecStartSoundPlayerInitialize()
        {
            return PlayerInitialize(Resources.rec_start_sound);
        }
        static SoundPlayer RecEndSoundPlayerInitialize()
        {
            return PlayerInitialize(Resources.rec_end_sound);
        }
        /// <summary>
        /// The player wraps the resource stream directly, and the audio is loaded from it when it
        /// is first played.
        /// </summary>
        static SoundPlayer PlayerInitialize(UnmanagedMemoryStream ms)
        {
            SoundPlayer soundPlayer = new SoundPlayer(ms);
            return soundPlayer;
        }


        /// <summary>
        /// サムネイル保存前シャッター音再生処理
        /// </summary>
        public static void PlayShutterSound()
        {
            LOGGER.Debug("PlayShutterSound start");
            // PlaySync blocks the calling thread until the sound ends, so the caller resumes only
            // after the shutter sound has finished.
            shutterSoundPlayer.PlaySync();
            LOGGER.Debug("PlayShutterSound end");
        }

        /// <summary>
        /// レコ開始音再生処理
        /// </summary>
        public static void PlayRecStartSound()
        {
            LOGGER.Debug("PlayRecStartSound start");
            // This call also blocks; the caller waits for the whole start sound.
            recStartSoundPlayer.PlaySync();
            LOGGER.Debug("PlayRecStartSound end");
        }

        /// <summary>
        /// レコ終了音再生処理
        /// </summary>
        public static void PlayRecEndSound()
        {
            LOGGER.Debug("PlayRecEndSound start");
            recEndSoundPlayer.PlaySync();
            LOGGER.Debug("PlayRecEndSound end");
        }
    }
}
