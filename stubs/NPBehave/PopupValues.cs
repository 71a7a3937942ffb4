// Stand-in for the NPBehave library's PopupValues<T> (no registry serves the library): the
// values a node-editor drop-down offers, each with the name shown for it.
namespace NPBehave
{
    public class PopupValues<T>
    {
        public readonly T[] Values;
        public readonly string[] Names;

        public PopupValues(T[] values, string[] names)
        {
            Values = values;
            Names = names;
        }
    }
}
