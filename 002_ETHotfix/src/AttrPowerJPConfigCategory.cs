/*
 * Builds a character's power multiplier from the AttrPowerJPConfig rows and decides which
 * attribute names count as multiplier attributes. CreatePowerFactor walks every row and reads the
 * matching base attribute from the character. It rescales some attributes, weights each by the
 * row's Power coefficient, sums them and returns one plus the sum. Instance is assigned in
 * EndInit, so static access works only after that call.
 */
using System;
using ETModel;

namespace ETHotfix
{
	[Config(-1073741568)]
	public class AttrPowerJPConfigCategory : ACategory<AttrPowerJPConfig>
	{
		public static AttrPowerJPConfigCategory Instance;

		/// <summary>
		/// True for the fixed names listed here and for any name in
		/// HeroDataExtensions.SpiritPowerAttrs; every other name returns false.
		/// </summary>
		public static bool IsMultiplierAttr(string attr)
		{
			switch (attr)
			{
				case "Damage":
				case "DamageReduce":
				case "PlayerDamage":
				case "AtnReduce":
				case "IntReduce":
				case "Crit":
				case "CritDamage":
				case "CritResist":
				case "DodgeValue":
				case "PlayerDamageDec":
				case "SummonStrengthen":
				case "ToAbnormalDamage":
				case "AbnormalDamageReduce":
				case "HitValue":
					return true;
			}
			//具体精神力属性判断
			foreach (string spName in HeroDataExtensions.SpiritPowerAttrs)
			{
				if (attr == spName) return true;
			}
			return false;
		}
		public IReadOnlyValue CreatePowerFactor(Charater character)
		{
			IReadOnlyValue powerFactorTemp = null;
			foreach (AttrPowerJPConfig config in dict.Values)
			{
				Fix64 coefficient = config.Power;
				// Rows with a zero coefficient contribute nothing and are skipped.
				if (coefficient == Fix64.zero) continue;
				IReadOnlyValue attr;
				// This aggregate row sums every spirit power base attribute the character has; if
				// none exist, attr stays null and the row adds nothing.
				if (config.Attr == "HeroSpiritPower")//精神力基础属性
				{
					attr = null;
					foreach (string type in HeroDataExtensions.SpiritPowerAttrs)
					{
						var spiritBaseAttr = character.GetBaseAttr(type);
						if (spiritBaseAttr == null) continue;
						attr = attr?.Zip(spiritBaseAttr, (a, b) => a + b) ?? spiritBaseAttr;
					}
				}
				else
				{
					attr = character.GetBaseAttr(config.Attr);
					if (attr != null && config.Attr == "Crit")
					{
						var critDamage = character.GetBaseAttr("CritDamage");
						if (critDamage != null)
							attr = attr.Zip(critDamage, (crit, damage) => (crit > (Fix64)0.05f ? crit - (Fix64)0.05f : Fix64.zero) * (Fix64.one + 1f + damage));
						else
							attr = attr.Select(crit => (crit > (Fix64)0.05f ? crit - (Fix64)0.05f : Fix64.zero) * (Fix64.one + 1f));
					}
					else if (attr != null && config.Attr == "SummonStrengthen")
					{
						attr = attr.Select(v => v / Fix64.hundred);
					}
					else if (attr != null && (config.Attr == "HitValue" || config.Attr == "DodgeValue"))
					{
						// HitValue and DodgeValue are divided by 1000 here, and SummonStrengthen
						// by 100 above, before the coefficient is applied.
						attr = attr.Select(v => v / (Fix64)1000);
					}
				}
				if (attr != null)
				{
					var attrCal = attr.Select(v => v * coefficient);
					powerFactorTemp = powerFactorTemp == null ? attrCal : powerFactorTemp.Zip(attrCal, (a, b) => a + b);
				}
			}
			// Returns null when no row produced a value; otherwise 1 plus the weighted sum, e.g. a
			// single weighted term of 0.3 yields 1.3.
			return powerFactorTemp?.Select(v => Fix64.one + v);
		}

		public override Type ConfigType
		{
			get { return typeof (AttrPowerJPConfig); }
		}
		public override string ConfigFile
		{
			get { return "Attr/AttrPowerJPConfig"; }
		}
		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}
}
