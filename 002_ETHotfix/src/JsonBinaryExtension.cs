using System.Reflection;
using ETModel;

namespace ETHotfix
{
    public static class JsonBinaryExtension
    {
        /// <summary>
        /// A message data object as a bag: its public fields by name.
        /// </summary>
        public static DData ToDData<T>(this AJsonBinary<T> self) where T : AJsonBinary<T>, new()
        {
            var data = new DData();
            foreach (FieldInfo field in self.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                data[field.Name] = field.GetValue(self);
            }
            return data;
        }
    }
}
