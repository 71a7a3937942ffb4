/*
 * Stores loaded config categories looked up by type and by name, plus channel data and a delegate
 * that fetches channel config by string.
 */
using System;
using System.Collections.Generic;

namespace ETModel
{
    public class ConfigComponent: SingleComponent<ConfigComponent>
    {
        public Func<string, DData> GetChannelConfig;
        
        public Dictionary<Type, ACategory> AllConfig = new Dictionary<Type, ACategory>();
        public Dictionary<string, ACategory> Name2Config = new Dictionary<string, ACategory>();

        public DData ChannelDict = new DData();
    }
}
