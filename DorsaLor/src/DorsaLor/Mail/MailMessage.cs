/*
 * Mail messages are parsed from server JSON into a message with an id, a type and an optional
 * title and text. Each message carries attachments, and each attachment holds a typed reward
 * value. ParseMessage is the entry point: every defined message type is built as
 * MailMessageWithAttachments. That class reads the "attachments" array into MailMessageAttachment
 * objects. Counted rewards keep a boxed int value and Hero or Chest rewards keep a string. ToJson
 * writes back only the id, the attachments and each attachment's type and value; title, text and
 * message type are not written.
 */
using System;
using System.Collections.Generic;
using Random = UnityEngine.Random;

namespace DorsaLor.Mail
{
	public class MailMessage
	{
		public enum TextInfoType
		{
         /// <summary>
         /// With None, neither title nor text is read, so HasTitle and HasText both return false.
         /// </summary>
         None,
			Raw,
			Locals
		}

		public enum MessageType
		{
			CustomMatchReward,
			RegularWithAttachments,
			SeasonReward
		}

		private readonly string m_Id;
		private readonly MessageType m_Type;
		protected readonly TextInfoType m_TextInfoType;
		protected readonly string m_Title;
		protected readonly string m_Text;

		/// <summary>
		/// If "textInfoType" is absent the type falls back to None, and title and text stay null.
		/// </summary>
		public MailMessage(SimpleJSONExt.JSONClass data)
		{
			m_Id = data["id"];
			m_Type = EnumHelper.ParseEnum<MessageType>(data["type"]);

			if (data.ContainsKey("textInfoType"))
			{
				m_TextInfoType = EnumHelper.ParseEnum<TextInfoType>(data["textInfoType"]);
			}
			else
			{
				m_TextInfoType = TextInfoType.None;
			}

			switch (m_TextInfoType)
			{
				case TextInfoType.None:
					break;
				// Raw and Locals read the same "text" and "title" keys; nothing here treats them
				// differently.
				case TextInfoType.Locals:
				case TextInfoType.Raw:
					m_Text = data["text"];
					m_Title = data["title"];
					break;
			}
		}

		/// <summary>
		/// Used for locally built messages: the id is a fresh GUID, and because m_TextInfoType is
		/// never assigned it keeps its default, None.
		/// </summary>
		public MailMessage(MessageType type)
		{
			m_Type = type;
			m_Id = Guid.NewGuid().ToString();
		}

		public string GetId()
		{
			return m_Id;
		}

		/// <summary>
		/// Only SeasonReward messages are hidden; MyMail.GetMailsToShow filters on this.
		/// </summary>
		public bool IsHidden()
		{
			switch (m_Type)
			{
				case MessageType.SeasonReward:
					return true;
				default:
					return false;
			}
		}

		public TextInfoType GetTextInfoType()
		{
			return m_TextInfoType;
		}

		public bool HasTitle()
		{
			return m_Title != null;
		}

		public bool HasText()
		{
			return m_Text != null;
		}

		public string GetTitle()
		{
			return m_Title;
		}

		public string GetText()
		{
			return m_Text;
		}

		public MessageType GetMessageType()
		{
			return m_Type;
		}

		public virtual SimpleJSONExt.JSONClass ToJson()
		{
			var result = new SimpleJSONExt.JSONClass();
			result["id"] = m_Id;
			return result;
		}

		/// <summary>
		/// Any type value not matched by the cases below gives null.
		/// </summary>
		public static MailMessage ParseMessage(SimpleJSONExt.JSONClass data)
		{
			var type = EnumHelper.ParseEnum<MessageType>(data["type"]);
			switch (type)
			{
				case MessageType.CustomMatchReward:
				case MessageType.RegularWithAttachments:
				case MessageType.SeasonReward:
					return new MailMessageWithAttachments(data);
				default: 
					return null;
			}
		}
	}


	public class MailMessageWithAttachments : MailMessage
	{
		/// <summary>
		/// GetAttachments returns this same list, so changes made by the caller show up in the
		/// message.
		/// </summary>
		readonly List<MailMessageAttachment> m_Attachments = new List<MailMessageAttachment>();

		public MailMessageWithAttachments(SimpleJSONExt.JSONClass data) : base(data)
		{
			var dataNode = data["attachments"];
			var dataArray = dataNode.AsArray;
			for (int i = 0; i < dataArray.Count; ++i)
			{
				// Each array element is read as an object and parsed by the attachment's own
				// constructor.
				m_Attachments.Add(new MailMessageAttachment(dataArray[i].AsObject));
			}
		}

		/// <summary>
		/// Builds a message holding exactly one attachment, with an id from the base GUID
		/// constructor.
		/// </summary>
		public MailMessageWithAttachments(MessageType type, MailMessageAttachment attachment) : base(type)
		{
			m_Attachments.Add(attachment);
		}

		public List<MailMessageAttachment> GetAttachments()
		{
			return m_Attachments;
		}

		public override SimpleJSONExt.JSONClass ToJson()
		{
			var result = base.ToJson();

			var attachments = new SimpleJSONExt.JSONArray();
			for (int i = 0; i < m_Attachments.Count; ++i)
			{
				// Attachments keep their list order as array indexes 0, 1, 2 and so on.
				attachments[i] = m_Attachments[i].ToJson();
			}
			result["attachments"] = attachments;

			return result;
		}

		public enum AttachmentType
		{
			Crystals,
			Magic,
			Unics,
			Badge,
			Builders,
			Hero,
			Chest
		}
	}


	public class MailMessageAttachment : IComparable<MailMessageAttachment>
	{
		private readonly MailMessageWithAttachments.AttachmentType m_Type;
		/// <summary>
		/// Holds a boxed int for Crystals, Magic, Unics, Badge and Builders, and a string for Hero
		/// and Chest. MyMail.Claim replaces a Chest value with the parsed drop through SetValue.
		/// </summary>
		private object m_Value;

		public MailMessageAttachment(SimpleJSONExt.JSONClass data)
		{
			m_Type = EnumHelper.ParseEnum<MailMessageWithAttachments.AttachmentType>(data["type"]);
			switch (m_Type)
			{
				case MailMessageWithAttachments.AttachmentType.Crystals:
				case MailMessageWithAttachments.AttachmentType.Magic:
				case MailMessageWithAttachments.AttachmentType.Unics:
				case MailMessageWithAttachments.AttachmentType.Badge:
				case MailMessageWithAttachments.AttachmentType.Builders:
					m_Value = data["value"].AsInt;
					break;
				case MailMessageWithAttachments.AttachmentType.Hero:
				case MailMessageWithAttachments.AttachmentType.Chest:
					m_Value = (string) data["value"];
					break;
			}
		}

		public object GetValue()
		{
			return m_Value;
		}

		public void SetValue(object value)
		{
			m_Value = value;
		}

		public MailMessageWithAttachments.AttachmentType GetAttachmentType()
		{
			return m_Type;
		}

		public virtual SimpleJSONExt.JSONClass ToJson()
		{
			var result = new SimpleJSONExt.JSONClass();
			result["type"] = m_Type.ToString();
			switch (m_Type)
			{
				case MailMessageWithAttachments.AttachmentType.Crystals:
				case MailMessageWithAttachments.AttachmentType.Magic:
				case MailMessageWithAttachments.AttachmentType.Unics:
				case MailMessageWithAttachments.AttachmentType.Badge:
				case MailMessageWithAttachments.AttachmentType.Builders:
					// The (int) unboxing cast relies on the value having been stored as an int.
					result["value"].AsInt = (int) m_Value;
					break;
				case MailMessageWithAttachments.AttachmentType.Hero:
				case MailMessageWithAttachments.AttachmentType.Chest:
					result["value"] = (string) m_Value;
					break;
			}
			return result;
		}

		public int CompareTo(MailMessageAttachment other)
		{
			// Compares the other's type to this one, so sorting gives descending enum order: Chest
			// (6) comes before Crystals (0). Any attachment compares greater than null.
			return other == null ? 1 : other.m_Type.CompareTo(m_Type);
		}
	}
}
