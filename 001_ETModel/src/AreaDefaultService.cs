/*
 * Play service carrying only an Id and no other state.
 */
namespace ETModel
{
    public class AreaDefaultService : IPlayService
    {
        public int Id { get; init; }
    }
}
