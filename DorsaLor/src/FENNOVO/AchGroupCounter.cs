/*
 * Shows the amount as text, and shows its background only when the amount is above zero.
 */
using UnityEngine;

namespace FENNOVO
{
    public class AchGroupCounter : CounterButton
    {
        public override void SetCounter( int amount )
        {
            m_BgCounter.SetActive( amount > 0 );
            m_Counter.text = amount.ToString();
        }
    }
}
