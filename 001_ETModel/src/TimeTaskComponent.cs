/*
 * Creates and starts one instance of each non-abstract TimeTaskAttribute class whose app type
 * matches this server's, both on awake and on load. Each Load first stops and drops the tasks it
 * started before, and disposal stops them too, so only one instance of each type is running at a
 * time.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace ETModel
{
    [ObjectSystem]
    public class TimeTaskComponentAwakeSystem : AwakeSystem<TimeTaskComponent>
    {
        public override void Awake(TimeTaskComponent self)
        {
            self.Load();
        }
    }

    [ObjectSystem]
    public class TimeTaskComponentLoadSystem : LoadSystem<TimeTaskComponent>
    {
        public override void Load(TimeTaskComponent self)
        {
            self.Load();
        }
    }

    /// <summary>
    /// Starts every [TimeTask] of this server's app type, again from the loaded code when the
    /// hotfix is reloaded.
    /// </summary>
    public class TimeTaskComponent : SingleComponent<TimeTaskComponent>
    {
        private readonly List<ATimeTask> tasks = new List<ATimeTask>();

        public void Load()
        {
            this.Stop();
            foreach (Type type in Game.EventSystem.GetTypes(typeof (TimeTaskAttribute)))
            {
                // Abstract classes are skipped because Activator.CreateInstance cannot build them;
                // AppType.Is decides whether the app type matches.
                if (type.IsAbstract || !type.GetCustomAttribute<TimeTaskAttribute>().AppType.Is(App.AppType))
                {
                    continue;
                }

                // Each marked type needs a public parameterless constructor and must derive from
                // ATimeTask, otherwise creation or the cast throws.
                ATimeTask task = (ATimeTask) Activator.CreateInstance(type);
                task.Start();
                this.tasks.Add(task);
            }
        }

        private void Stop()
        {
            foreach (ATimeTask task in this.tasks)
            {
                task.Stop();
            }

            this.tasks.Clear();
        }

        protected override void OnDisposed()
        {
            this.Stop();
            base.OnDisposed();
        }
    }
}
