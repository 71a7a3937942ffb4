namespace ETModel
{
    /// <summary>
    /// 角色: binds the role's static hooks (its daily update, the containers' BindProxy) to the
    /// Hotfix (RoleComponentSystem, again on each reload).
    /// </summary>
    public class RoleComponent : SingleComponent<RoleComponent>
    {
    }
}
