using System.Collections.Generic;

namespace DorsaLor.Info
{
	/// <summary>
	///     Информация о привелегиях игрока.
	/// </summary>
	public class PlayerPrivileges
	{
		/// <summary>
		///     Привелегии игрока.
		/// </summary>
		public enum Privileges
		{
			/// <summary>
			///     Возможность создавать премиум кастомные игры.
			/// </summary>
			PremiumCustomMatch = 0,

			/// <summary>
			///     Возможность выдавать предупреждения в чате.
			/// </summary>
			ChatWarnings = 1,

			/// <summary>
			///     Возможность банить в чате.
			/// </summary>
			ChatBan = 2
		}

		/// <summary>
		/// Статус игрока
		/// </summary>
		public enum Status
		{
			/// <summary>
			/// Обычный игрок.
			/// </summary>
			Newbie = 0,

			/// <summary>
			/// Продвинутый игрок.
			/// </summary>
			AdvancedPlayer = 1,

			/// <summary>
			/// Админ чата.
			/// </summary>
			Moderator = 2,

			/// <summary>
			/// Админ игры.
			/// </summary>
			GameMaster = 3,

			/// <summary>
			/// Админ.
			/// </summary>
			Admin = 4,

			/// <summary>
			/// Разработчик.
			/// </summary>
			Developer = 5,

			/// <summary>
			/// Count is not a real status. It matches no case below, so it gets no privileges.
			/// </summary>
			Count
		}

		private readonly Status m_PlayerStatus;
		/// <summary>
		/// This holds Privileges values as ints. It is built once, because the status is readonly.
		/// </summary>
		private HashSet<int> m_Privileges;

		public PlayerPrivileges() : this(Status.Newbie)
		{
		}

		public PlayerPrivileges(Status status)
		{
			m_PlayerStatus = status;

			SetUpPrivileges();
		}

		/// <summary> Статус игрока. </summary>
		public Status GetStatus()
		{
			return m_PlayerStatus;
		}

		private void SetUpPrivileges()
		{
			m_Privileges = new HashSet<int>();
			switch (m_PlayerStatus)
			{
				// Newbie and AdvancedPlayer get no privileges.
				case Status.Newbie:
					break;

				case Status.AdvancedPlayer:
					break;

				// Moderator gets only the chat privileges. GameMaster, Admin and Developer get all
				// three.
				case Status.Moderator:
					m_Privileges.Add((int) Privileges.ChatWarnings);
					m_Privileges.Add((int) Privileges.ChatBan);
					break;

				case Status.GameMaster:
					m_Privileges.Add((int) Privileges.ChatWarnings);
					m_Privileges.Add((int) Privileges.ChatBan);
					m_Privileges.Add((int) Privileges.PremiumCustomMatch);
					break;

				case Status.Admin:
					m_Privileges.Add((int) Privileges.ChatWarnings);
					m_Privileges.Add((int) Privileges.PremiumCustomMatch);
					m_Privileges.Add((int) Privileges.ChatBan);
					break;

				case Status.Developer:
					m_Privileges.Add((int) Privileges.ChatWarnings);
					m_Privileges.Add((int) Privileges.PremiumCustomMatch);
					m_Privileges.Add((int) Privileges.ChatBan);
					break;
			}
		}

		/// <summary>
		/// Проверяет, является ли игрок разработчиком.
		/// </summary>
		public bool IsDeveloper()
		{
			return m_PlayerStatus == Status.Developer;
		}

		public bool CanCreatePremiumCustomMatch()
		{
			return m_Privileges.Contains((int) Privileges.PremiumCustomMatch);
		}

		public bool CanBanInChat()
		{
			return m_Privileges.Contains((int)Privileges.ChatBan);
		}

		public bool CanSendWarningInChat()
		{
			return m_Privileges.Contains((int)Privileges.ChatWarnings);
		}

		/// <summary>
		/// Проверяет, может ли игрок иметь несколько аккаунтов 
		/// с привилегиями.
		/// </summary>
		public bool CanHaveMultipleProfiles()
		{
			// This relies on enum order: Moderator and every value declared after it pass,
			// including Count.
			return m_PlayerStatus >= Status.Moderator;
		}
	}
}
