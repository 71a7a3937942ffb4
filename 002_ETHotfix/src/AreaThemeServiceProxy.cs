/*
 * Server-side proxy for the theme play service that builds domain handlers from theme config and
 * exposes their lifecycle and lucky code commands. OnInitialized fetches or creates the
 * AreaThemeService for this proxy's Id and fills its Handlers table, keyed by theme config Id.
 * Reload, Start, LoadAsync, UnloadAsync and ResetAsync each act on every handler in that table,
 * and the command methods look up one handler by Id and forward the request to it.
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    [PlayServiceProxy(AppType.AllServer, PlayServiceType.Theme)]
    public class AreaThemeServiceProxy : AreaPlayServiceProxy
    {
        protected AreaThemeService self;

        public override IPlayService Provider => self;

        #region 初始化

        protected override void OnInitialized()
        {
            // The handler table is stored on the service object, not on the proxy, so the service
            // must be fetched before LoadHandlers runs.
            self = AreaPlayServiceComponent.Instance.GetOrNewService<AreaThemeService>(this.Id);
            this.LoadHandlers();
        }

        private void LoadHandlers()
        {
            foreach (var v in self.Handlers.Values)
            {
                v.Dispose();
            }
            self.Handlers.Clear();
            var dictionary = new Dictionary<string, Type>();
            // Same selection rule as the control handlers, but with AAreaThemeDomainHandler
            // subclasses matched by their short Name.
            foreach (Type type in Game.EventSystem.GetSubclass(typeof(AAreaThemeDomainHandler)))
            {
                dictionary.Add(type.Name, type);
            }
            foreach (var value in ThemesConfigCategory.Instance.Values)
            {
                string areaHandler = value.Theme.AreaHandler;
                if (string.IsNullOrEmpty(areaHandler) || !dictionary.ContainsKey(areaHandler))
                    continue;

                var areaThemeHandler = Activator.CreateInstance(dictionary[areaHandler]) as AAreaThemeDomainHandler;
                self.Handlers.Add(value.Id, areaThemeHandler);
                // The proxy passes itself in, so a handler can reach GetData and LoadDataAsync
                // through it.
                areaThemeHandler.Initialize(this, value);
            }
        }

        #endregion

        #region 生命周期

        public override void Reload()
        {
            foreach (IAreaThemeHandler handler in self.Handlers.Values)
            {
                handler.Start(false);
            }
        }

        public override void Start()
        {
            foreach (IAreaThemeHandler handler in self.Handlers.Values)
            {
                handler.Start(true);
            }
        }

        public override async ETTask LoadAsync()
        {
            // All handlers load concurrently through one MultiTask, and the method completes once
            // all of them finish; with no handlers it returns at once.
            if (self.Handlers.Count > 0)
            {
                using (MultiTask task = MultiTask.Create())
                {
                    foreach (IAreaThemeHandler handler in self.Handlers.Values)
                    {
                        task.Add(handler.LoadAsync());
                    }
                    await task.Run();
                }
            }
        }

        public override async ETTask UnloadAsync()
        {
            // Disposing and clearing means the table must be refilled by LoadHandlers before the
            // handlers can be used again.
            foreach (var v in self.Handlers.Values)
            {
                v.Dispose();
            }
            self.Handlers.Clear();
        }

        public override async ETTask ResetAsync()
        {
            foreach (var v in self.Handlers.Values)
            {
                v.Reset();
            }
        }

        public async ETTask ResetAsync(int id)
        {
            // An Id with no handler is ignored without error.
            if (self.Handlers.TryGetValue(id, out IAreaThemeHandler areaThemeHandler))
            {
                areaThemeHandler.Reset();
            }
        }

        #endregion

        #region 数据操作

        public T GetData<T>(int id) where T : AreaGameplayDomain
        {
            return self.GetData<T>(id);
        }

        public ETTask LoadDataAsync<T>(int id) where T : AreaGameplayDomain, new()
        {
            return self.LoadDataAsync<T>(id);
        }

        #endregion

        #region 口令红包

        [ServerCommand(ActorPlayCmd.A2G_AREA_LUCKY_CODE_EXCHANGE)]
        public async ETTask<DData> CMD_G2AS_AREA_LUCKY_CODE_EXCHANGE(DData args)
        {
            // The handler is looked up by the request's "id" value; if there is none, or it is not
            // open, the request is answered with the "Activity_Expired" error instead of reaching
            // the handler.
            ATheme_LuckyCode addon = self.GetHandler<ATheme_LuckyCode>(args.QueryInt("id"));
            if (addon == null || !addon.IsOpening())
            {
                return ResponseUtil.CommonError("Activity_Expired");
            }
            return addon.CMD_G2AS_AREA_LUCKY_CODE_EXCHANGE(args);
        }

        [ServerCommand(ActorPlayCmd.A2G_AREA_LUCKY_CODE_DISPLAY)]
        public async ETTask<DData> CMD_G2AS_AREA_LUCKY_CODE_DISPLAY(DData args)
        {
            // Same guard as the exchange command; only an open handler receives the request, and
            // its response is returned unchanged.
            ATheme_LuckyCode addon = self.GetHandler<ATheme_LuckyCode>(args.QueryInt("id"));
            if (addon == null || !addon.IsOpening())
            {
                return ResponseUtil.CommonError("Activity_Expired");
            }
            DData response = await addon.CMD_G2AS_AREA_LUCKY_CODE_DISPLAY(args);
            return response;
        }

        [ServerCommand(ActorPlayCmd.A2G_AREA_LUCKY_CODE_BOARD)]
        public async ETTask<DData> CMD_G2AS_AREA_LUCKY_CODE_BOARD(DData args)
        {
            // Same guard again, so a leaderboard request for a closed or unknown theme also gets
            // "Activity_Expired".
            ATheme_LuckyCode addon = self.GetHandler<ATheme_LuckyCode>(args.QueryInt("id"));
            if (addon == null || !addon.IsOpening())
            {
                return ResponseUtil.CommonError("Activity_Expired");
            }
            DData response = await addon.CMD_G2AS_AREA_LUCKY_CODE_BOARD(args);
            return response;
        }
        #endregion
    }
}
