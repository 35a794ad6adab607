/*
 * Event contract: fetch its data, add a blocker, mark it shown.
 */
namespace FENNOVO
{
    public interface IEventable
    {
        void GetEventData();

        void AddEventBlocker();

        void MarkEventAsShown();
    }
}
