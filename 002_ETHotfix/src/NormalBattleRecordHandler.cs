using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 主线关卡战斗记录: the main line's kept battles, a few per level (its BattleRecordGroup), in the
    /// Common redis: the records of each group in one hash, each battle's log under its id in another.
    /// The keys and how many a level keeps are guesses (no file shows them).
    /// </summary>
    public class NormalBattleRecordHandler : IBattleRecordHandler
    {
        private const int Capacity = 3;

        private readonly BattleRecords records = new BattleRecords();

        public virtual int Type => (int)BattleType.Normal;

        private string RecordKey => $"battlerecord:{this.Type}";

        private string LogKey => $"battlelog:{this.Type}";

        public void Init(MultiTask task)
        {
            task.Add(this.Restore());
        }

        private async ETTask Restore()
        {
            this.records.Clear();
            DData data = await Redis.COMMON.LoadDDataAsync(this.RecordKey);
            // A group's records come back as a JSON array (object[]); BattleRecords.Restore reads DData[].
            foreach (string group in data == null ? new List<string>() : new List<string>(data.Keys))
            {
                data[group] = Array.ConvertAll((object[]) data[group], record => (DData) record);
            }
            this.records.Restore(data, Capacity);
        }

        public void Save(MultiTask task)
        {
            DData data = this.records.GetForSave();
            if (data == null)
            {
                return;
            }
            this.records.Dirties.Clear();
            task.Add(Redis.COMMON.SaveDDataAsync(this.RecordKey, data));
        }

        public void Clear(MultiTask task)
        {
            this.records.Clear();
            task.Add(Redis.COMMON.RemoveKeysAsync(new[] { this.RecordKey, this.LogKey }));
        }

        public string Insert(string guid, int group, DData data, long power)
        {
            string id = RadixHelper.UID(IdGenerater.GenerateId());
            this.records.Insert(group, id, guid, power, DateMgr.Game.Now, Capacity);
            Redis.COMMON.SafeSetHashAsync(this.LogKey, id, data.ToRedisX()).Coroutine();
            return id;
        }

        public DData LoadRecords(int group)
        {
            return new DData("list", this.records.ExportToClient(group));
        }

        public async ETTask<byte[]> QueryAsync(long owner, string id, bool byPower)
        {
            return DData.FromRedisX(await Redis.COMMON.GetHashAsync(this.LogKey, id))?.ToBytes();
        }
    }
}
