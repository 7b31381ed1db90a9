/*
 * Waits until it owns a system-wide named mutex, then copies an update folder over the parent of
 * the current working directory and removes that folder. The folder is a fixed two-level subfolder
 * of that parent. Files are overwritten but never removed from the target. The mutex is held for
 * the whole copy and delete and is released in the finally block. Errors are logged and never
 * rethrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace ExternalUpdate
{
    class Program
    {
        private static log4net.ILog logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Named mutexes are shared across processes, so any other holder of this name delays the
        /// update.
        /// </summary>
        const string MUTEX_NAME_STARTMANAGER = "VelvoMexStartManager";
        
        static void Main(string[] args)
        {
            Mutex mutexStartManager = null;
            try
            {
                // Blocks here until ownership is gained, so the copy never starts while another
                // holder runs.
                mutexStartManager = GetStartManagerMutex();
                
                // Example: with a working directory of C:\app\bin, the target is C:\app and the
                // source sits two folder levels below C:\app.
                string targetDirectory = Directory.GetParent(Directory.GetCurrentDirectory()).ToString();
                string src = Path.Combine(Path.Combine(targetDirectory, "VelvoMex"), "ExternalUpdate");
                if (!Directory.Exists(src))
                {
                    // No pending update; the finally block still releases the mutex.
                    return;
                }
                
                // Directory Copy
                DirectoryCopy(src, targetDirectory, true);
                
                // Directory Delete
                DirectoryDeleteNoError(src);
                
                return;
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                return;
            }
            finally
            {
                // Release Mutex
                if( mutexStartManager != null )
                {
                    // A non-null mutex is always owned here, because GetStartManagerMutex returns
                    // only after acquiring it.
                    mutexStartManager.ReleaseMutex();
                    mutexStartManager.Close();
                }
            }
        }
        static private Mutex GetStartManagerMutex()
        {
            Mutex mutex;
            // Polls once per second and has no upper bound on the wait.
            while (true)
            {
                // Get Mutex
                mutex = new Mutex(false, MUTEX_NAME_STARTMANAGER);
                try
                {
                    // A zero timeout only tests ownership, so the wait is paced by the sleep
                    // below.
                    if (mutex.WaitOne(0, false))
                    {
                        break;
                    }
                }
                catch (AbandonedMutexException)
                {
                    // An abandoned mutex is still acquired by this thread, so it counts as
                    // success.
                    break;
                }
                catch (Exception)
                {
                    // Other failures are ignored and retried after the sleep.
                    ;
                }
                
                // Wait & Retry
                Thread.Sleep(1000);
            }
            return mutex;
        }
        
        // Directory Copy
        private static void DirectoryCopy(
            string sourceDirPath, string destDirPath, bool isCopySubDirs)
        {
            //コピー先のディレクトリがなければ作成する
            DirectoryInfo di = new DirectoryInfo(sourceDirPath);
            // Directory Exit Check
            if( !di.Exists )
            {
                return;
            }
            if (!Directory.Exists(destDirPath))
            {
                Directory.CreateDirectory(destDirPath);
            }
            
            //ファイルをコピー
            foreach (FileInfo fileInfo in di.GetFiles())
            {
                string tmpPath = Path.Combine(destDirPath, fileInfo.Name);
                // Files with the same name are replaced, and files that exist only in the target
                // are kept.
                fileInfo.CopyTo(tmpPath, true); //同じファイルが存在していたら、常に上書きする
            }
            
            //ディレクトリをコピー（再帰を使う）
            if ((isCopySubDirs))
            {
                foreach (DirectoryInfo dirInfo in di.GetDirectories())
                {
                    string tmpPath = Path.Combine(destDirPath, dirInfo.Name);
                    // The recursive call creates each missing target subfolder before copying into
                    // it.
                    DirectoryCopy(dirInfo.FullName, tmpPath, isCopySubDirs);
                }
            }
        }
        
        // Directory Delete No Error
        private static void DirectoryDeleteNoError(string dirPath)
        {
            try
            {
                // If the delete fails, the copied files stay in place and the error is only
                // logged.
                Directory.Delete(dirPath, true);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
    }
}
