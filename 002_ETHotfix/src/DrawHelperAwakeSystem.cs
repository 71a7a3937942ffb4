/*
 * Connects DrawHelper to the framework's awake step, so creating a DrawHelper runs its own Awake.
 */
using UnityEngine;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 角色抽取子模块
    /// </summary>
    [ObjectSystem]
    public class DrawHelperAwakeSystem : AwakeSystem<DrawHelper>
    {
        public override void Awake(DrawHelper self)
        {
            self.Awake();
        }
    }
}
