/*
 * Theme subtype with no added members; the constructor only forwards arguments.
 */
namespace ETModel
{
    public class ThemeExercise : Theme
    {
        public ThemeExercise(DContainer container, string index, DData db)
           : base(container, index, db)
        {
        }
    }
}
