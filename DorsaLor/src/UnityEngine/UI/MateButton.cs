/*
 * ComplexButton for a guild mate. It stores the player id, guild id and guild type next to the
 * displayed name, and colors the name by button state.
 */
using System;
using DorsaLor.Guild;

namespace UnityEngine.UI
{
    public class MateButton : ComplexButton
    {
        public Text m_MateName;
        
        [NonSerialized]
        public string m_PlayerId;
        [NonSerialized]
        public string m_GuildId;

        [NonSerialized]
        public GuildApi.GuildType m_GuildType;

        protected override void SetInfo(params object[] obj)
        {
            // Arguments are positional: player id, name, guild id, then a boxed GuildType. "as
            // string" turns non-strings into null, but the last cast needs an actual GuildType.
            m_PlayerId = obj[0] as string;
            m_MateName.text = obj[1] as string;
            m_GuildId = obj[2] as string;
            m_GuildType = (GuildApi.GuildType)obj[3];
        }

        protected override void UpdateVisual()
        {
            switch (BtnState)
            {
                case ButtonState.Normal:
                case ButtonState.BlockedForTutorial:
                    // A null or empty player id keeps the FRIEND color in every state; only
                    // entries with an id switch between DEFAULT and NON_INTER.
                    if (!string.IsNullOrEmpty(m_PlayerId)) { m_MateName.color = FENNOVO.GUIColors.DEFAULT; }
                    else { m_MateName.color = FENNOVO.GUIColors.FRIEND; }
                    break;
                case ButtonState.SwitchedOff:
                case ButtonState.SwitchedAndBlocked:
                    if (!string.IsNullOrEmpty(m_PlayerId)) { m_MateName.color = FENNOVO.GUIColors.NON_INTER; }
                    else { m_MateName.color = FENNOVO.GUIColors.FRIEND; }
                    break;
            }
        }

        protected override void SwitchButton_Old(bool off)
        {

        }

        protected override void TurnOffRaycastForTutorial(bool off)
        {

        }
    }
}
