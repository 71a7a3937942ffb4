using ETModel;

namespace ETHotfix
{
    // 区域服外观组件的创建与重载
    public static partial class AreaFigureComponentSystem
    {
        /// <summary>
        /// The figures not cached yet are loaded in batches: every wait for them shares one load
        /// (LoadFigures), which ends their waits when it is over.
        /// </summary>
        public static void Awake(this AreaFigureComponent self)
        {
            self.Task = ShareTask.Create(self.LoadFigures);
        }

        /// <summary>
        /// On a hotfix reload the waits still open keep the load they share; later ones load with
        /// the reloaded code.
        /// </summary>
        public static void Load(this AreaFigureComponent self)
        {
            self.Task.Rebind(self.LoadFigures);
        }
    }
}
