/*
 * Pooled attribute entry that holds an attribute type, a key kept both as an int and as a name, an
 * optional sub-key, a fixed-point value and two flags. Each Create overload starts from a pooled
 * instance and adds fields, with the wider overloads calling narrower ones. Dispose resets every
 * field before calling the base Dispose.
 */
using ETModel;

namespace ETHotfix
{
	public class AttribCfg : Pool<AttribCfg>
	{
		public long AttribType;
		public int Key;
		public string KeyStr;
		public int SubKey;
		public Fix64 Value;
		public bool IsTemp;
		public bool IsEvent;

		/// <summary>
		/// KeyStr resets to string.Empty rather than null, so code reading it after a reset sees an
		/// empty name.
		/// </summary>
		public override void Dispose()
		{
			AttribType = 0;
			Key = 0;
			KeyStr = string.Empty;
			SubKey = 0;
			Value = Fix64.zero;
			IsTemp = false;
			IsEvent = false;
			base.Dispose();
		}

		/// <summary>
		/// Every other Create overload eventually starts here, so each instance comes from
		/// Pool&lt;AttribCfg&gt;.Take.
		/// </summary>
		public static AttribCfg Create()
		{
			AttribCfg attrib = Pool<AttribCfg>.Take(true);
			return attrib;
		}

		public static AttribCfg Create(long aType, string key, Fix64 value)
		{
			AttribCfg attrib = Create(aType, key, value, false);
			return attrib;
		}

		public static AttribCfg Create(long aType, int key, Fix64 value)
		{
			AttribCfg attrib = Create(aType, key, value, false);
			return attrib;
		}

		/// <summary>
		/// A string key is turned into the numeric Key through AttrType.GetType. The int overload
		/// below does the reverse with AttrType.GetName, so Key and KeyStr are both filled either
		/// way.
		/// </summary>
		public static AttribCfg Create(long aType, string key, Fix64 value, bool isEvent)
		{
			AttribCfg attrib = Create();
			attrib.AttribType = aType;
			attrib.Key = AttrType.GetType(key);
			attrib.KeyStr = key;
			attrib.Value = value;
			attrib.IsEvent = isEvent;
			return attrib;
		}

		public static AttribCfg Create(long aType, int key, Fix64 value, bool isEvent)
		{
			AttribCfg attrib = Create();
			attrib.AttribType = aType;
			attrib.Key = key;
			attrib.KeyStr = AttrType.GetName(key);
			attrib.Value = value;
			attrib.IsEvent = isEvent;
			return attrib;
		}

		/// <summary>
		/// The sub-key and IsTemp variants call a narrower overload and then set their one extra
		/// field.
		/// </summary>
		public static AttribCfg Create(long aType, string key, int subKey, Fix64 value, bool isEvent)
		{
			AttribCfg attrib = Create(aType, key, value, isEvent);
			attrib.SubKey = subKey;
			return attrib;
		}

		public static AttribCfg Create(long aType, int key, int subKey, Fix64 value, bool isEvent)
		{
			AttribCfg attrib = Create(aType, key, value, isEvent);
			attrib.SubKey = subKey;
			return attrib;
		}

		public static AttribCfg Create(long aType, string key, Fix64 value, bool isEvent, bool isTemp)
		{
			AttribCfg attrib = Create(aType, key, value, isEvent);
			attrib.IsTemp = isTemp;
			return attrib;
		}
		
		public static AttribCfg Create(long aType, int key, Fix64 value, bool isEvent, bool isTemp)
		{
			AttribCfg attrib = Create(aType, key, value, isEvent);
			attrib.IsTemp = isTemp;
			return attrib;
		}
		
		public static AttribCfg Create(long aType, int key, int subKey, Fix64 value, bool isEvent, bool isTemp)
		{
			AttribCfg attrib = Create(aType, key, subKey, value, isEvent);
			attrib.IsTemp = isTemp;
			return attrib;
		}
		
		public static AttribCfg Create(long aType, string key, int subKey, Fix64 value, bool isEvent, bool isTemp)
		{
			AttribCfg attrib = Create(aType, key, subKey, value, isEvent);
			attrib.IsTemp = isTemp;
			return attrib;
		}
	}
}
