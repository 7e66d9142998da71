/*
 * Keeps the saved list of unfinished jobs and tells listeners when it changes. Code that changes
 * Jobs or a job's status takes lockObj, which is excluded from the XML, and then calls changed.
 * That method copies the list under the lock and raises JobListChanged outside it. Handlers can
 * walk their copy while other threads keep editing Jobs.
 */
using Common;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Client.download
{
    /// <summary>
    /// 終了していないダウンロードジョブの一覧（ClientEnvironment.USER_JOB_ALIVE_LIST_PATH に保存する）
    /// </summary>
    public class AliveJobList : IManagedSetting, XMLFile
    {
        public List<AliveJob> Jobs { get; set; } = new List<AliveJob>();

        /// <summary>
        /// 一覧とジョブの状態を変更するときのロック
        /// </summary>
        [XmlIgnore]
        public readonly object lockObj = new object();

        /// <summary>
        /// 一覧またはジョブの状態が変わったときのイベント。一覧の複製を渡す
        /// </summary>
        public event Action<List<AliveJob>> JobListChanged;

        public void addJob(AliveJob job)
        {
            lock (lockObj)
            {
                Jobs.Add(job);
            }
            // The event is raised after the lock is released, so a slow handler does not hold up
            // threads waiting on lockObj.
            changed();
        }

        internal void removeJob(AliveJob job)
        {
            lock (lockObj)
            {
                Jobs.Remove(job);
            }
            changed();
        }

        /// <summary>
        /// 変更を通知する
        /// </summary>
        internal void changed()
        {
            List<AliveJob> list;
            lock (lockObj)
            {
                list = new List<AliveJob>(Jobs);
            }
            JobListChanged?.Invoke(list);
        }

        public object copyObj()
        {
            // This is a shallow copy, so the Jobs list, the lock object and the event handlers are
            // shared with the copy.
            return this.MemberwiseClone();
        }
    }
}
