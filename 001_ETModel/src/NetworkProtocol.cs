/*
 * The transport a network uses; TCP is its only member.
 */
namespace ETModel
{
    public enum NetworkProtocol
    {
        TCP,
    }
}
