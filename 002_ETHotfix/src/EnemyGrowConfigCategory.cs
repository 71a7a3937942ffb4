/*
 * Serves enemy growth rows by battle type and level. The first request for a battle type loads a
 * separate part file for it, and the loaded part is cached for later requests.
 */
using ETModel;
using System;
using System.Collections.Generic;

namespace ETHotfix
{
	[Config(-1073741568)]
	public class EnemyGrowConfigCategory : ACategory<EnemyGrowConfig>
	{
		private Dictionary<int, PartsConfig> m_PartConfigs = null;

		public static EnemyGrowConfigCategory Instance = null;

		protected override void OnInitialized()
		{
			m_PartConfigs = new Dictionary<int, PartsConfig>();
			base.OnInitialized();
		}

		public EnemyGrowConfig GetConfig(int battleType, int level)
		{
			// The lock makes the check-then-create below run at most once per battle type when
			// several threads ask at the same time.
			lock (m_PartConfigs)
			{
				// Introduce and AtkDemoBattle read the same data as _ArenaDef.
				if (battleType == (int)BattleType.Introduce || battleType == (int)BattleType.AtkDemoBattle)
					battleType = (int)BattleType._ArenaDef;
                if (!m_PartConfigs.ContainsKey(battleType))
                {
                    m_PartConfigs[battleType] = new PartsConfig();
					// The part name is the config file plus the battle type's enum name, so
					// _ArenaDef gives EnemyGrowConfig__ArenaDef.
					m_PartConfigs[battleType].Init($"{ConfigFile}_{(BattleType)battleType}", ConfigFile, 200);
                }
				var cfg = m_PartConfigs[battleType].Get<EnemyGrowConfig>(level);
				return cfg;
			}
		}

		public override Type ConfigType { get { return typeof(EnemyGrowConfig); } }

        public override string ConfigFile { get { return "EnemyGrowConfig"; } }

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}
}
