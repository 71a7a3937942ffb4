/*
 * Keeps one handler per theme config entry on an AreaThemeComponent and drives their lifecycle and
 * lookups. Awake builds the handler table only, Load rebuilds it and then calls Start(false) on
 * each handler, and Ready calls Start(true) on each. The lookup and reset helpers below all read
 * the same Handlers table, keyed by theme config Id.
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public static class AreaThemeComponentSystem
    {
        public static void Awake(this AreaThemeComponent self)
        {
            self.LoadHandlers();
        }
        public static void Load(this AreaThemeComponent self)
        {
            self.LoadHandlers();
            self.Reload();
        }
        /// <summary>
        /// Disposes and clears the old handlers first, so a repeated Load leaves no handler from an
        /// earlier pass behind.
        /// </summary>
        private static void LoadHandlers(this AreaThemeComponent self)
        {
            foreach (var v in self.Handlers.Values)
            {
                v.Dispose();
            }
            self.Handlers.Clear();
            var dictionary = new Dictionary<string, Type>();
            // Maps each AAreaThemeControlHandler subclass by its short Name so config text can
            // select it; Dictionary.Add throws if two subclasses share a Name.
            foreach (Type type in Game.EventSystem.GetSubclass(typeof(AAreaThemeControlHandler)))
            {
                dictionary.Add(type.Name, type);
            }
            foreach (var value in ThemesConfigCategory.Instance.Values)
            {
                string areaHandler = value.Theme.AreaHandler;
                // Themes with no AreaHandler, or one naming no known subclass, get no handler, so
                // lookups for their Id find nothing.
                if (string.IsNullOrEmpty(areaHandler) || !dictionary.ContainsKey(areaHandler))
                    continue;

                var areaThemeHandler = Activator.CreateInstance(dictionary[areaHandler]) as AAreaThemeControlHandler;
                // The handler is stored before Initialize runs, so it is already reachable by its
                // Id during its own initialization.
                self.Handlers.Add(value.Id, areaThemeHandler);
                areaThemeHandler.Initialize(value);
            }
        }
        private static void Reload(this AreaThemeComponent self)
        {
            foreach (IAreaThemeHandler handler in self.Handlers.Values)
            {
                handler.Start(false);
            }
        }
        public static void Ready(this AreaThemeComponent self)
        {
            foreach (IAreaThemeHandler handler in self.Handlers.Values)
            {
                handler.Start(true);
            }
        }

        #region 
        public static IAreaThemeHandler GetHandler(this AreaThemeComponent self, int id)
        {
            return self.Handlers.GetValue(id);
        }
        public static T GetHandler<T>(this AreaThemeComponent self, int id) where T : IAreaThemeHandler
        {
            return self.Handlers.GetValue(id) as T;
        }

        /// <summary>
        /// 查找当前开启着的T类型活动，只有一个时返回
        /// </summary>
        public static T GetOpeningHandler<T>(this AreaThemeComponent self) where T : IAreaThemeHandler
        {
            T result = default(T);
            // Scans every handler and keeps the first open one of type T in table order; each
            // later match is logged with both Ids and skipped. Handlers with no Scheduler are
            // never counted, and default(T) comes back when none is open.
            foreach (IAreaThemeHandler handler in self.Handlers.Values)
            {
                if (handler is T t && t.Scheduler != null && t.IsOpening())
                {
                    if (result != null)
                    {
                        Log.Error($"区域主题活动存在多个开启中的{typeof(T).Name}处理器，活动:{result.ID},{t.ID}");
                        continue;
                    }
                    result = t;
                }
            }
            return result;
        }

        /// <summary>
        /// 重置调度器（切换时间调试用）
        /// </summary>
        public static void Reset(this AreaThemeComponent self, int id = 0)
        {
            // An id of 0 or below resets every handler; a positive id resets only that one.
            if (id > 0)
            {
                self.GetHandler(id).Reset();
                return;
            }
            foreach (var v in self.Handlers.Values)
            {
                v.Reset();
            }
        }

        /// <summary>
        /// 切换服务器时间
        /// </summary>
        public static void OnShiftTime(this AreaThemeComponent self, bool backward)
        {
            // Only a backward shift resets the handlers; a forward shift changes nothing.
            if (backward)
            {
                foreach (var area in self.Handlers)
                {
                    area.Value.Reset();
                }
            }
        }

        #endregion
    }
}
