/*
 * Empty base class that ParseOperation and other queued work items derive from.
 */
namespace DorsaLor.Common
{
    public class Operation
    {
        public Operation()
        {
        }
    }
}
