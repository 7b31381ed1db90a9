/*
 * Keeps children's class memberships in a shared file so they can be read offline, one
 * Base64-encoded BinaryFormatter object per line with no key. saveChildBelongClassList replaces
 * the whole file and then widens its access rules. findChildBelongClassListAll reads every line
 * back through DtoBinder, and findBelongClassList filters that result by user. AccountInfoDao also
 * uses DtoBinder when it reads accounts, so changing which types it accepts affects both files.
 */
using GarroniaPortal.Common.Util;
using GarroniaPortal.Login.Dto;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.AccessControl;
using System.Security.Principal;

namespace GarroniaPortal.Login.Dao
{
    /// <summary>
    /// 子どものクラス所属情報ファイルの読み書きを行う
    /// </summary>
    internal class ChildBelongClassDao
    {
        /// <summary>
        /// 保存ファイル名
        /// </summary>
        private static string DATA_FILE_NAME = EnvPropertyGetter.getAllUserAppSettingSaveDirPath() + "belongClass";

        /// <summary>
        /// Checks only that the file exists, not that it can be read.
        /// </summary>
        public bool existsChildBelongClassFile()
        {
            return File.Exists(DATA_FILE_NAME);
        }

        /// <summary>
        /// クラス所属情報を保存する
        /// </summary>
        /// <param name="childBelongClassDtoList">クラス所属情報リスト</param>
        public void saveChildBelongClassList(List<ChildBelongClassDto> childBelongClassDtoList)
        {
            try
            {
                // Append is false, so after a save the file holds exactly the list from that save.
                using (StreamWriter writer = new StreamWriter(DATA_FILE_NAME, false))
                {
                    for (int i = 0; i < childBelongClassDtoList.Count; i++)
                    {
                        BinaryFormatter formatter = new BinaryFormatter();
                        MemoryStream ms = new MemoryStream();
                        formatter.Serialize(ms, childBelongClassDtoList[i]);
                        byte[] bytes = ms.ToArray();
                        ms.Close();
                        // Only the Base64 text is written, with no key, because reads always load
                        // the whole file.
                        writer.WriteLine("{0}", Convert.ToBase64String(bytes));
                    }
                }

                // 全ユーザが読み書きできるよう権限を設定する
                try
                {
                    string currentUser = Environment.UserDomainName + "\\" + Environment.UserName;
                    // This uses the same rule and identity check as the account file: full control
                    // for Users, set when the current user already has a rule and added otherwise.
                    FileSystemAccessRule rule = new FileSystemAccessRule("Users", FileSystemRights.FullControl, AccessControlType.Allow);
                    bool exists = false;
                    FileSecurity security = File.GetAccessControl(DATA_FILE_NAME);
                    foreach (FileSystemAccessRule accessRule in security.GetAccessRules(true, true, typeof(NTAccount)))
                    {
                        if (((NTAccount)accessRule.IdentityReference).Value == currentUser)
                        {
                            exists = true;
                            break;
                        }
                    }
                    if (exists)
                    {
                        security.SetAccessRule(rule);
                    }
                    else
                    {
                        security.AddAccessRule(rule);
                    }
                    File.SetAccessControl(DATA_FILE_NAME, security);
                }
                catch (Exception e)
                {
                    // Permission errors are only warned about, and the file written above is kept.
                    LogUtil.getLogger().Warn("子どものクラス所属情報ファイルの権限設定時にエラーが発生しました。オフライン時にログインに失敗する場合は、このエラーを参考に対応してください。", e);
                }
            }
            catch (Exception e)
            {
                // Write failures are logged and rethrown to the caller.
                LogUtil.Error(e.Message, e);
                throw e;
            }
        }

        /// <summary>
        /// 保存されているクラス所属情報をすべて取得する
        /// </summary>
        /// <returns>クラス所属情報リスト</returns>
        public List<ChildBelongClassDto> findChildBelongClassListAll()
        {
            List<ChildBelongClassDto> list = new List<ChildBelongClassDto>();
            try
            {
                using (StreamReader reader = new StreamReader(DATA_FILE_NAME))
                {
                    while (!reader.EndOfStream)
                    {
                        string line = reader.ReadLine();
                        // Each line must be a complete Base64 string. An empty line decodes to no
                        // bytes, which makes Deserialize throw and so empties the whole result.
                        byte[] bytes = Convert.FromBase64String(line);
                        MemoryStream ms = new MemoryStream();
                        ms.Position = 0;
                        ms.Write(bytes, 0, bytes.Length);
                        BinaryFormatter formatter = new BinaryFormatter();
                        // Deserialization is limited to the types DtoBinder accepts.
                        formatter.Binder = new DtoBinder();
                        ms.Position = 0;
                        ChildBelongClassDto dto = (ChildBelongClassDto)formatter.Deserialize(ms);
                        list.Add(dto);
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Error(e.Message, e);
                // Reading is all or nothing: a missing file or any bad line clears what was read
                // so far, and the result is an empty list, never null.
                list.Clear();
            }
            return list;
        }

        /// <summary>
        /// 指定ユーザのクラス所属情報を取得する
        /// </summary>
        /// <param name="userId">ユーザID</param>
        /// <returns>クラス所属情報リスト</returns>
        public List<ChildBelongClassDto> findBelongClassList(string userId)
        {
            List<ChildBelongClassDto> result = new List<ChildBelongClassDto>();
            List<ChildBelongClassDto> all = findChildBelongClassListAll();
            if (all == null || all.Count == 0)
            {
                return result;
            }
            foreach (ChildBelongClassDto dto in all)
            {
                // A row matches when the user is its owner or its linked main user. For example,
                // U1 matches rows with userId U1 and rows whose linkedMainUserId is U1. A null
                // userId throws here, because Equals is called on it.
                if (userId.Equals(dto.userId) || userId.Equals(dto.linkedMainUserId))
                {
                    result.Add(dto);
                }
            }
            return result;
        }

        /// <summary>
        /// 読み込み時に復元できる型を保存情報のDTOがあるアセンブリ内の型に限定する
        /// </summary>
        internal sealed class DtoBinder : SerializationBinder
        {
            /// <summary>
            /// Matches the serialized assembly by simple name only: the version, culture and key
            /// parts of the full name are ignored, so data written by another build of the same
            /// assembly still binds.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                Assembly asm = typeof(ChildBelongClassDto).Assembly;
                if (new AssemblyName(assemblyName).Name == asm.GetName().Name)
                {
                    // GetType returns null for names not defined in that assembly, which falls
                    // through to the exception.
                    Type t = asm.GetType(typeName);
                    if (t != null)
                    {
                        return t;
                    }
                }
                // Any type outside that assembly, or absent from it, stops deserialization with
                // this exception.
                throw new SerializationException("許可されていない型です: " + typeName);
            }
        }
    }
}
