/*
 * Process-wide singleton that reads and writes XML setting objects and caches, for each type, the
 * instance and file path last loaded or saved. Loading or saving a type records it in both
 * dictionaries. getSetting<T> and the path-less saveSettingFile<T> work only after such a load or
 * save; otherwise they throw InvalidOperationException. Dictionary access is guarded by lockObj,
 * but loadSettingFile reads the file outside the lock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace Common
{
    /// <summary>
    /// XML 設定ファイルの読み書きと、読み込んだ設定の保持を行う
    /// </summary>
    public class SettingManager
    {
        /// <summary>
        /// Created eagerly on first use of the class; the private constructor makes getInstance the
        /// only way to reach it.
        /// </summary>
        private static readonly SettingManager instance = new SettingManager();

        /// <summary>
        /// 型ごとの設定インスタンス
        /// </summary>
        private readonly Dictionary<Type, IManagedSetting> settings = new Dictionary<Type, IManagedSetting>();

        /// <summary>
        /// 型ごとに最後に読み書きしたファイルパス
        /// </summary>
        private readonly Dictionary<Type, string> paths = new Dictionary<Type, string>();

        private readonly object lockObj = new object();

        private SettingManager()
        {
        }

        public static SettingManager getInstance()
        {
            return instance;
        }

        /// <summary>
        /// 設定ファイルを読み込み、以後 getSetting で返す設定とする
        /// </summary>
        /// <param name="path">設定ファイルパス</param>
        public T loadSettingFile<T>(string path) where T : IManagedSetting
        {
            T setting;
            using (var reader = new StreamReader(path, Encoding.UTF8))
            {
                // If the file is missing or the XML does not match T, an exception is thrown
                // before either dictionary is updated.
                setting = (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
            lock (lockObj)
            {
                settings[typeof(T)] = setting;
                paths[typeof(T)] = path;
            }
            return setting;
        }

        /// <summary>
        /// 設定をファイルへ保存し、以後 getSetting で返す設定とする
        /// </summary>
        /// <param name="path">設定ファイルパス</param>
        /// <param name="obj">設定</param>
        public void saveSettingFile(string path, IManagedSetting obj)
        {
            lock (lockObj)
            {
                // For a bare file name such as "a.xml" the directory is empty, so nothing is
                // created and the file is written relative to the current directory.
                string dir = Path.GetDirectoryName(path);
                if (!string.IsNullOrEmpty(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                // The false argument means overwrite: an existing file is replaced, not appended
                // to.
                using (var writer = new StreamWriter(path, false, Encoding.UTF8))
                {
                    new XmlSerializer(obj.GetType()).Serialize(writer, obj);
                }
                // Keys use the object's runtime type, so an object of a derived type is cached
                // under that derived type, not under a base type a caller might later pass to
                // getSetting.
                settings[obj.GetType()] = obj;
                paths[obj.GetType()] = path;
            }
        }

        /// <summary>
        /// 設定を、その型が最後に読み書きされたファイルへ保存する
        /// </summary>
        public void saveSettingFile<T>(T obj) where T : IManagedSetting
        {
            string path;
            lock (lockObj)
            {
                // Only the path lookup is done under the lock here; the other overload takes the
                // lock again for the actual write.
                if (!paths.TryGetValue(typeof(T), out path))
                {
                    throw new InvalidOperationException(typeof(T).Name + "の保存先が決まっていません");
                }
            }
            saveSettingFile(path, obj);
        }

        /// <summary>
        /// 最後に読み書きされた設定を取得する
        /// </summary>
        public T getSetting<T>() where T : IManagedSetting
        {
            lock (lockObj)
            {
                IManagedSetting setting;
                if (!settings.TryGetValue(typeof(T), out setting))
                {
                    throw new InvalidOperationException(typeof(T).Name + "が読み込まれていません");
                }
                return (T)setting;
            }
        }
    }
}
