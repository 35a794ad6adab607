/*
 * Subclasses ToggleGroup without adding or changing any behaviour.
 */
namespace UnityEngine.UI
{
    public class ComplexToggleGroup : ToggleGroup
    {
    }
}
