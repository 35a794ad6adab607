/*
 * Objects that take a GameDestroyed call.
 */
namespace FENNOVO
{
    public interface IGameDestroyable
    {
        void GameDestroyed();
    }
}
