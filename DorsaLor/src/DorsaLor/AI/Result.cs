/*
 * Node outcome. Running, the first and default value, means no decision yet this tick.
 */
namespace DorsaLor.AI
{
    public enum Result
    {
        Running,

        Success,

        Failure
    }
}
