using SimpleJSONExt;

namespace DorsaLor.Info
{
	/// <summary> Приватная информация об игроке. </summary>
	public class PrivateInfo
	{
		/// <summary>
		/// The data is ignored. Bag stays null until set, and Serialize then writes an empty
		/// object.
		/// </summary>
		public PrivateInfo(JSONClass data)
		{
		}

		/// <summary> Информация о рюкзаке </summary>
		public SimpleJSONExt.JSONClass Bag { get; set; }

		public static PrivateInfo Parse(JSONClass data)
		{
			return new PrivateInfo(data);
		}

		public JSONClass Serialize()
		{
			JSONClass obj = new JSONClass();

			if (this.Bag != null)
			{
				obj["bag"] = Bag;
			}

			return obj;
		}
	}
}
