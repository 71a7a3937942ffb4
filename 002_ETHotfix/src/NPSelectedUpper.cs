/*
 * Caps how many times each unit can be picked, counting picks in a DData record keyed by unit.
 * With IsRecord it adds 1 for each eligible target; otherwise it removes targets whose count has
 * reached Num. With IsRelease, the record is the release data from GetReleaseData and keys get an
 * R_ prefix. Otherwise the record is the tree's SelectedUpper entry, which is created if needed
 * and written back after recording.
 */
namespace ETHotfix
{
	using ETModel;
	using NPBehave;

	[System.Serializable]
	[NodeMenuLabel("2_筛选目标/次数上限")]
	public class NPSelectedUpper : NPImpactData
	{
		[CustomLabel("最大次数")]
		public int Num;
		[CustomLabel("是否记录")]
		public bool IsRecord;
		[CustomLabel("是否整次释放记录")]
		public bool IsRelease;
		[Conditional("GetIsRelease", BoolTest.ShowIfTrue)]
		[CustomLabel("是否主技能记录")]
		public bool IsMain;

		[Popup("GetSkillRequire", true)]
		[CustomLabel("目标需求")]
		public int Require;
		[CustomLabel("目标需求值")]
		public float RequireValue;

		public bool GetIsRelease { get { return IsRelease; } }
		public PopupValues<int> GetSkillRequire { get { return BehaviourHelper.GetSkillRequire(); } }
		public override bool IsArray { get { return true; } }

		public override async ETTask<bool> DoArray(BaseBattleField battleField, long releaseID, LongArray targets)
		{
			if (targets == null) return true;
			// With a Num of 0 or less and no recording, the node does nothing.
			if (Num <= 0 && !IsRecord) return true;
			var selfCache = RuntimeTree;
			bool find = false;
			DData record = IsRelease ?
				selfCache.GetReleaseData(IsMain) : selfCache.DData.QueryData("SelectedUpper");

			// Release mode needs existing release data and never creates it.
			if (IsRelease && record == null) return true;

			for (int i = 0; i < targets.Count; i++)
			{
				var targetId = targets[i];
				SubUnit subUnit = battleField.GetUnit(targetId, true);
				if (subUnit == null)
				{
					targets[i] = 0;
					find = true;
					continue;
				}

				// Targets that fail Require are skipped: they are neither counted nor removed.
				if (Require != 0)
				{
					if (!SingleComponent<SkillHelper>.Instance.IsSatisfyRequire(subUnit, selfCache.SubUnit, (SkillRequire)Require, RequireValue))
						continue;
				}

				string key = IsRelease ? ("R_" + subUnit.Id2Key) : subUnit.Id2Key;
				if (IsRecord)
				{
					record ??= new DData();
					record.AddInt(key, 1);
				}
				else
				{
					int num = record?.QueryInt(key) ?? 0;
					// Example: Num 2 with a count of 2 removes the target; a count of 1 keeps it.
					if (num >= Num)
					{
						targets[i] = 0;
						find = true;
					}
				}
			}

			if (find)
			{
				targets.Refresh();
			}
			if (!IsRelease && IsRecord && record != null)
			{
				selfCache.DData.SetData("SelectedUpper", record);
			}

			return true;
		}
	}
}
