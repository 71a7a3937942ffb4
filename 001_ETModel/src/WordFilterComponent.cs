namespace ETModel
{
    /// <summary>
    /// The checks of the names and texts players choose; its system answers the error key of a
    /// refused one.
    /// </summary>
    public class WordFilterComponent : SingleComponent<WordFilterComponent>
    {
    }
}
