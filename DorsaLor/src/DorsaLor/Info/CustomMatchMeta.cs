/*
 * Holds the three prices of a custom match, read once from JSON: the entry cost and the rewards
 * for a win and a loss. The draw reward is not stored but derived from the win reward on each
 * call.
 */
namespace DorsaLor.Info {
    using SimpleJSONExt;

    public class CustomMatchMeta {
        private readonly Price m_ForEnter;
        private readonly Price m_ForWin;
        private readonly Price m_ForLose;
        public CustomMatchMeta(JSONClass data) {
            m_ForEnter = Price.PriceFromJson(data["enterPrice"].AsObject);
            m_ForWin = Price.PriceFromJson(data["rForWin"].AsObject);
            m_ForLose = Price.PriceFromJson(data["rForLose"].AsObject);
        }

        public Price GetEnterPrice() {
            return m_ForEnter;
        }

        public Price GetRewardForWin() {
            return m_ForWin;
        }

        public Price GetRewardForDraw() {
            // Builds a new Price on each call, with the win reward's type and half its value.
            return new Price(m_ForWin.m_Type, m_ForWin.m_Value / 2);
        }

        public Price GetRewardForLose() {
            return m_ForLose;
        }
    }

}
