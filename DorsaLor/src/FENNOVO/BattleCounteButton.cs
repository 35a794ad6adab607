/*
 * Declares a counter button that adds nothing to CounterButton's empty virtual members.
 */
namespace FENNOVO
{
    public class BattleCounteButton : CounterButton
    {
    }
}
