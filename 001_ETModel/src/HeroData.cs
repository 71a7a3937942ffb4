/*
 * HeroData bundles one hero's attribute set, attribute groups, power value and two score values,
 * and PowerData pairs a unit IID with a power modifier. Init builds the groups with OnGroupChange
 * as their action, so each new group entry is refreshed into Attr, which has to be assigned
 * separately before a group first writes a new name.
 */
namespace ETModel
{
    public class HeroData : Pool<HeroData>
    {
        //全局属性
        public Charater Attr;

        //属性组加成, 资质加成
        public AttrGroups Groups;
        //unitId
        public UnitEns Unit;

        //战力属性
        public PowerModifiableValue Power;
        public PropertyValue AtnScore;
        public PropertyValue IntScore;

        public void Init(bool isPool)
        {
            Groups = AttrGroups.Create(OnGroupChange, isPool);
            Power = PowerModifiableValue.Create(isPool);
            AtnScore = PropertyValue.Create((Fix64)0, isPool);
            IntScore = PropertyValue.Create((Fix64)0, isPool);
        }

        /// <summary>
        /// Attr must already be set, since it is called without a null check.
        /// </summary>
        protected void OnGroupChange(string attr, PropertyValue value)
        {
            Attr.Refresh(attr, value);
        }

        /// <summary>
        /// Power, Attr and Groups are used without null checks, so this assumes Init ran and Attr
        /// was assigned.
        /// </summary>
        public override void Dispose()
        {
            Unit = null;

            Power.Dispose();
            Power = null;
            Attr.Dispose();
            Attr = null;

            Groups.Dispose();
            Groups = null;
            AtnScore?.Dispose();
            AtnScore = null;
            IntScore?.Dispose();
            IntScore = null;
            
            base.Dispose();
        }
    }

    public class PowerData : Pool<PowerData>
    {
        public long IID;
        public IModifier<IReadOnlyValue> Modifier;

        public static PowerData Create(long unitIID, IModifier<IReadOnlyValue> modifier)
        {
            return new PowerData()
            {
                IID = unitIID,
                Modifier = modifier
            };
        }
    }
}
