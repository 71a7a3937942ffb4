namespace ETHotfix
{
    /// <summary>
    /// The plain trigger ("Common", and a skill with none): the skill fires when the common checks
    /// (ATrigger.BaseCheck) pass. It listens to nothing, so one instance serves every skill.
    /// </summary>
    public class CommonTrigger : ATrigger
    {
        public override void Init(SkillData data)
        {
        }
    }
}
