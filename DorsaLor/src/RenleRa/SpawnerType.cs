/*
 * Spawner kinds None, Mob and Boss, followed by Count.
 */
namespace RenleRa
{
    public enum SpawnerType
    {
        None,
        Mob,
        Boss,
        Count
    }
}
