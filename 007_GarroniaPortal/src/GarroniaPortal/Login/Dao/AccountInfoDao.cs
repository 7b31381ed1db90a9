/*
 * Stores offline login accounts in a shared file, one line per lookup key, so a user can later be
 * found by a hashed key without a server. saveAccountInfoList overwrites the file with every
 * account, each serialized by BinaryFormatter and Base64 encoded behind its key, and then widens
 * the file's access rules. findAccountChild and findAccountTeacher rebuild the same key, and
 * findAccount scans the file for it. Saving and reading agree only while both sides hash the same
 * inputs in the same way. transferOldFileToNewFile copies an older file into place when the
 * current one is absent.
 */
using GarroniaPortal.Common.Util;
using GarroniaPortal.Login.Dto;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.AccessControl;
using System.Security.Principal;

namespace GarroniaPortal.Login.Dao
{
    /// <summary>
    /// オフラインアカウントファイルの読み書きを行う
    /// </summary>
    internal class AccountInfoDao
    {
        /// <summary>
        /// 保存ファイル名
        /// </summary>
        private static string DATA_FILE_NAME = EnvPropertyGetter.getAllUserAppSettingSaveDirPath() + "accounts";

        /// <summary>
        /// 旧保存ファイル名
        /// </summary>
        private static string OLD_DATA_FILE_NAME = EnvPropertyGetter.getOldAllUserAppSettingSaveDirPath() + "accounts";

        /// <summary>
        /// Reports only whether the current file path exists; the old path is not checked.
        /// </summary>
        public bool existsAccountDataFile()
        {
            return File.Exists(DATA_FILE_NAME);
        }

        /// <summary>
        /// 旧ファイルがあれば新しい保存先にコピーする
        /// </summary>
        public void transferOldFileToNewFile()
        {
            // Copies only when the new file is absent, so an existing new file is never
            // overwritten; if neither file exists nothing happens.
            if (!existsAccountDataFile() && File.Exists(OLD_DATA_FILE_NAME))
            {
                File.Copy(OLD_DATA_FILE_NAME, DATA_FILE_NAME);
            }
        }

        /// <summary>
        /// アカウント情報を保存する
        /// </summary>
        /// <param name="loginInfoDtoList">アカウント情報リスト</param>
        public void saveAccountInfoList(List<AccountInfoDto> loginInfoDtoList)
        {
            try
            {
                // Append is false, so the file is truncated and the list passed in replaces every
                // previously saved account; an empty list leaves an empty file.
                using (StreamWriter writer = new StreamWriter(DATA_FILE_NAME, false))
                {
                    for (int i = 0; i < loginInfoDtoList.Count; i++)
                    {
                        // Each account is serialized on its own into a byte array, so one line
                        // holds exactly one object and lines can be read back independently.
                        BinaryFormatter formatter = new BinaryFormatter();
                        MemoryStream ms = new MemoryStream();
                        formatter.Serialize(ms, loginInfoDtoList[i]);
                        byte[] bytes = ms.ToArray();
                        ms.Close();

                        string key = null;
                        string optionalKey = null;
                        // userKbn is compared case-sensitively. A null userKbn throws here, and
                        // the outer catch logs and rethrows it. For any value other than teacher
                        // or child, key stays null and the line is written with an empty key,
                        // which no lookup hash will match.
                        if (loginInfoDtoList[i].userKbn.Equals("teacher"))
                        {
                            // Example: userId T01 is stored under the hash of T01, which is
                            // exactly what findAccountTeacher computes for T01.
                            key = createSaveTeacherAccountKey(loginInfoDtoList[i].userId);
                            if (!string.IsNullOrEmpty(loginInfoDtoList[i].optionalUserId))
                            {
                                // A teacher with an optional id gets a second line that carries
                                // the same payload under that id's hash, so findAccountTeacher
                                // succeeds with either id.
                                optionalKey = createSaveTeacherAccountKey(loginInfoDtoList[i].optionalUserId);
                            }
                        }
                        else if (loginInfoDtoList[i].userKbn.Equals("child"))
                        {
                            // The child key joins class and attendance number with an underscore
                            // before hashing: class 3A and number 12 are stored under the hash of
                            // 3A_12.
                            key = createSaveChildAccountKey(loginInfoDtoList[i].classId, loginInfoDtoList[i].attendNo);
                        }
                        // Each line is the key, a comma, then Base64 text; Base64 has no commas,
                        // which findAccount relies on when it splits a line into exactly two
                        // columns.
                        writer.WriteLine("{0},{1}", key, Convert.ToBase64String(bytes));
                        if (!string.IsNullOrEmpty(optionalKey))
                        {
                            writer.WriteLine("{0},{1}", optionalKey, Convert.ToBase64String(bytes));
                        }
                    }
                }

                // 全ユーザが読み書きできるよう権限を設定する
                try
                {
                    string currentUser = Environment.UserDomainName + "\\" + Environment.UserName;
                    // Grants full control to the Users group; the same rule is used whether it is
                    // set or added below.
                    FileSystemAccessRule rule = new FileSystemAccessRule("Users", FileSystemRights.FullControl, AccessControlType.Allow);
                    bool exists = false;
                    FileSecurity security = File.GetAccessControl(DATA_FILE_NAME);
                    // Reads both explicit and inherited rules with identities translated to
                    // account names, which makes the NTAccount cast and the string comparison
                    // possible.
                    foreach (FileSystemAccessRule accessRule in security.GetAccessRules(true, true, typeof(NTAccount)))
                    {
                        if (((NTAccount)accessRule.IdentityReference).Value == currentUser)
                        {
                            exists = true;
                            break;
                        }
                    }
                    // SetAccessRule replaces the rules already held for the rule's own identity,
                    // Users, while AddAccessRule merges with them; which one runs depends only on
                    // whether the current user appeared in the list.
                    if (exists)
                    {
                        security.SetAccessRule(rule);
                    }
                    else
                    {
                        security.AddAccessRule(rule);
                    }
                    // The in-memory FileSecurity has no effect on the file until it is written
                    // back here.
                    File.SetAccessControl(DATA_FILE_NAME, security);
                }
                catch (Exception e)
                {
                    // Permission failures are only warned about, so the account data written above
                    // stays and the save still returns normally.
                    LogUtil.getLogger().Warn("オフラインアカウントファイルの権限設定時にエラーが発生しました。オフライン時にログインに失敗する場合は、このエラーを参考に対応してください。", e);
                }
            }
            catch (Exception e)
            {
                // Write failures, including a null list or a null userKbn, are logged and passed
                // on to the caller.
                LogUtil.Error(e.Message, e);
                throw e;
            }
        }

        /// <summary>
        /// 子どものアカウント情報を取得する
        /// </summary>
        public AccountInfoDto findAccountChild(string classId, string attendNo)
        {
            // The key must be built exactly as the save path built it, or the lookup returns null.
            string key = createSaveChildAccountKey(classId, attendNo);
            return findAccount(key);
        }

        /// <summary>
        /// 教員のアカウント情報を取得する
        /// </summary>
        public AccountInfoDto findAccountTeacher(string userId)
        {
            // Hashes the id the same way as createSaveTeacherAccountKey, so it matches either the
            // main-id line or the optional-id line.
            return findAccount(EncryptionUtils.getMd5Hash(userId));
        }

        /// <summary>
        /// Returns the first line whose key equals the given hash, or null when none does; reading
        /// stops at the first match even if later lines share the key.
        /// </summary>
        private AccountInfoDto findAccount(string encryptedUserId)
        {
            AccountInfoDto dto = null;
            try
            {
                using (StreamReader reader = new StreamReader(DATA_FILE_NAME))
                {
                    while (!reader.EndOfStream)
                    {
                        string line = reader.ReadLine();
                        // Lines that do not split into exactly two parts are skipped rather than
                        // treated as errors.
                        string[] columns = line.Split(new char[] { ',' });
                        if (columns.Length == 2)
                        {
                            string key = columns[0];
                            // Equals is called on the argument, so a null argument throws and ends
                            // in the catch below.
                            if (encryptedUserId.Equals(key))
                            {
                                byte[] bytes = Convert.FromBase64String(columns[1]);
                                BinaryFormatter formatter = new BinaryFormatter();
                                // The binder from ChildBelongClassDao accepts only types found in
                                // the assembly that holds ChildBelongClassDto; any other type name
                                // in the data makes Deserialize throw.
                                formatter.Binder = new ChildBelongClassDao.DtoBinder();
                                MemoryStream ms = new MemoryStream();
                                ms.Position = 0;
                                ms.Write(bytes, 0, bytes.Length);
                                // Writing leaves the position at the end, so it is reset to the
                                // start before Deserialize reads.
                                ms.Position = 0;
                                dto = (AccountInfoDto)formatter.Deserialize(ms);
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // A missing file, bad Base64 or a rejected type is only logged; the caller gets
                // null, the same as for an unknown user.
                LogUtil.Error(e.Message, e);
            }
            return dto;
        }

        private string createSaveChildAccountKey(string classId, string attendNo)
        {
            return EncryptionUtils.getMd5Hash(classId + "_" + attendNo);
        }

        private string createSaveTeacherAccountKey(string userId)
        {
            return EncryptionUtils.getMd5Hash(userId);
        }
    }
}
