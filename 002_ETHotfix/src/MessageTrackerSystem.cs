/*
 * Tracks outgoing messages so they can be sent again, grouped per app id as lists of (message
 * type, data) pairs, with Count holding the total across all apps. Record adds to these lists.
 * Resend detaches one app's list and re-sends each item according to its type, and Scan does this
 * for every app. Init restores pending messages from a file in the log directory and deletes the
 * file. Unload writes whatever is still pending back to that file, so messages survive a restart.
 */
using System.Collections.Generic;
using System.Linq;
using ETModel;

namespace ETHotfix
{
    [ObjectSystem]
    public class MessageTrackerLoadSystem : LoadSystem<MessageTrackerComponent>
    {
        public override void Load(MessageTrackerComponent self)
        {
            self.Load();
        }
    }

    public static partial class MessageTrackerSystem
    {
        /// <summary>
        /// The file is resolved under the log directory through App.Options.GetLogFile.
        /// </summary>
        public const string FileName = "MTrack.bytes";

        #region 统一函数

        private static void Scan(this MessageTrackerComponent self)
        {
            if (self.Count > 0)
            {
                // The keys are copied with ToArray because Resend removes entries from Datas
                // during the loop; enumerating Keys directly would fail on modification.
                foreach (int appId in self.Datas.Keys.ToArray())
                {
                    self.Resend(appId);
                }
            }
        }

        #endregion

        #region 加载卸载

        public static async ETTask Init(this MessageTrackerComponent self)
        {
            string fn = App.Options.GetLogFile(FileName);
            if (System.IO.File.Exists(fn))
            {
                byte[] bytes = await System.IO.File.ReadAllBytesAsync(fn);
                if (bytes.Length > 0)
                {
                    // The file holds app id → array of DData, as written by Unload, with each
                    // item's message type stored inside the data under "_id".
                    Dictionary<int, DData[]> datas = Serializer.JsonBinary.Deserialize<Dictionary<int, DData[]>>(bytes);
                    foreach (KeyValuePair<int, DData[]> kvp in datas)
                    {
                        List<KeyValuePair<int, DData>> items = new List<KeyValuePair<int, DData>>();
                        foreach (DData data in kvp.Value)
                        {
                            // The type is taken out of "_id" and removed, so the in-memory data
                            // matches what Record stores. Unload puts it back before saving.
                            int gid = data.QueryInt("_id");
                            data.Remove("_id");
                            items.Add(new KeyValuePair<int, DData>(gid, data));
                            self.Count++;
                        }

                        // Dictionary.Add throws on a duplicate key, so Init expects Datas to be
                        // empty when it runs.
                        self.Datas.Add(kvp.Key, items);
                    }

                    //超过10000条的，直接清空。
                    if (self.Count > 10000)
                    {
                        // The check uses the total over all apps. For example, 3 apps with 4000
                        // messages each gives 12000, so nothing is kept. The file is still deleted
                        // afterwards, so those messages are gone.
                        self.Datas.Clear();
                        self.Count = 0;
                    }
                }
                // The file is deleted once it has been read, even if it was empty, so the same
                // messages are never loaded twice.
                System.IO.File.Delete(fn);
            }
            Log.EventYellow("[MessageTrack]消息跟踪器成功加载，当前消息数：" + self.Count);
        }

        public static async ETTask Unload(this MessageTrackerComponent self)
        {
            self.Scanner?.Dispose();
            Log.EventYellow("等待消息数据全部保存。");
            // Nothing is written when no messages are pending. Because Init deleted the file, an
            // empty tracker leaves no file behind.
            if (self.Count > 0)
            {
                Dictionary<int, DData[]> datas = new Dictionary<int, DData[]>();
                foreach (KeyValuePair<int, List<KeyValuePair<int, DData>>> kvp in self.Datas)
                {
                    List<KeyValuePair<int, DData>> items = kvp.Value;
                    DData[] subs = new DData[items.Count];
                    for (int i = 0; i < items.Count; i++)
                    {
                        DData data = items[i].Value;
                        // The type key is written into the stored DData itself under "_id",
                        // matching what Init strips out.
                        data.Set("_id", items[i].Key);
                        subs[i] = data;
                    }

                    datas.Add(kvp.Key, subs);
                }

                string fn = App.Options.GetLogFile(FileName);
                await System.IO.File.WriteAllBytesAsync(fn, Serializer.JsonBinary.Serialize(datas));
            }
            Log.EventYellow("消息数据已全部保存完毕。");
        }

        #endregion

        #region 录入恢复

        /// <summary>
        /// Appends the message to the app's list, creating the list on first use. The enum type is
        /// kept as an int key. Passing log = false only skips the log line.
        /// </summary>
        public static void Record(this MessageTrackerComponent self, TrackerMessage type, int appId, DData data, bool log = true)
        {
            if (log)
            {
                Log.EventYellow($"[TrackerMessage] {type}|{appId}|{data}");
            }

            if (!self.Datas.TryGetValue(appId, out List<KeyValuePair<int, DData>> items))
            {
                items = new List<KeyValuePair<int, DData>>();
                self.Datas[appId] = items;
            }
            items.Add(new KeyValuePair<int, DData>((int)type, data));
            self.Count++;
        }

        /// <summary>
        /// The app's list is removed from Datas and subtracted from Count before sending. Once
        /// resent, the items are no longer tracked, whatever the send calls do.
        /// </summary>
        public static void Resend(this MessageTrackerComponent self, int appId)
        {
            if (self.Datas.TryGetValue(appId, out List<KeyValuePair<int, DData>> items))
            {
                self.Datas.Remove(appId);
                self.Count -= items.Count;
                foreach (KeyValuePair<int, DData> item in items)
                {
                    Resend(appId, item.Key, item.Value);
                }
            }
         }

        private static void Resend(int appId, int type, DData data)
        {
            // Only PushRole and SendMail are re-sent. Any other type is logged as an error and
            // dropped.
            switch ((TrackerMessage)type)
            {
                case TrackerMessage.PushRole:
                    Api.Tracker.SendMessage(TrackerMessage.PushRole, appId, 7016, data);
                    break;
                case TrackerMessage.SendMail:
                    Api.Tracker.SendMessage(TrackerMessage.SendMail, appId, 7033, data);
                    break;
                default:
                    Log.Error($"Not support {nameof(TrackerMessage)} of type {type}");
                    break;
            }
        }

        #endregion

    }
}
