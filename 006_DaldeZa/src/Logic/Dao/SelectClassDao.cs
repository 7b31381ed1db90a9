/*
 * Stores the id of the selected class as one serialized string in a file named selectClass and
 * reads it back. saveClassIdSettings writes it with BinaryFormatter, and findClassIdSettings reads
 * it with BinaryFormatter limited by StringOnlyBinder, so both must keep the same format. The path
 * is built once by the static initializer, which joins the settings directory string and the file
 * name without adding a separator.
 */
using System;

using DaldeZa.Common.Util;

using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace DaldeZa.Logic.Dao
{
    /// <summary>
    /// 教室の保存ファイル(クラス変更時以外使用しない)
    /// </summary>
    public class SelectClassDao
    {
        /// <summary>
        /// 設定ファイル
        /// </summary>
#pragma warning disable IDE1006 // 命名スタイル
        static string DATA_FILE_NAME = EnvPropertyGetter.getAppSettingSaveDirPath() + "selectClass";
#pragma warning restore IDE1006 // 命名スタイル

        /// <summary>
        /// 設定ファイルは存在するかどうか
        /// </summary>
        /// <returns></returns>
        public bool existsSelectClassSettingFile()
        {
            return File.Exists(DATA_FILE_NAME);
        }

        /// <summary>
        /// 設定ファイルのデータを取得
        /// </summary>
        /// <returns></returns>
        public string findClassIdSettings()
        {
            string fileDto = null;
            // The method returns null when no file exists, so callers must treat null as no saved
            // class.
            if (existsSelectClassSettingFile())
            {
                FileStream file = null;
                try
                {
                    file = new FileStream(DATA_FILE_NAME, FileMode.Open);
                    BinaryFormatter formatter = new BinaryFormatter();
                    // Any serialized type other than string makes the binder throw, and that
                    // exception is rethrown to the caller.
                    formatter.Binder = new StringOnlyBinder();
                    fileDto = formatter.Deserialize(file).ToString();
                    file.Close();
                }
                catch (Exception e)
                {
                    throw e;
                }
                finally
                {
                    if (file != null) file.Close();
                }
            }
            return fileDto;
        }

        /// <summary>
        /// 選択したクラスのIDを保存する（findClassIdSettingsが読む形式）
        /// </summary>
        /// <param name="classId"></param>
        public void saveClassIdSettings(string classId)
        {
            // FileMode.Create replaces any existing file, so only the latest class id is kept.
            using (FileStream file = new FileStream(DATA_FILE_NAME, FileMode.Create))
            {
                new BinaryFormatter().Serialize(file, classId);
            }
        }

        /// <summary>
        /// 文字列以外の型の復元を拒否する
        /// </summary>
        private sealed class StringOnlyBinder : SerializationBinder
        {
            /// <summary>
            /// This is called for each type named in the stream, and only System.String is
            /// accepted.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                if (typeName == typeof(string).FullName)
                {
                    return typeof(string);
                }
                throw new SerializationException("Unexpected type: " + typeName);
            }
        }
    }
}
