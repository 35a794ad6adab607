/*
 * Wraps a server JSON reply. Ok is true only when the upper-cased "status" value equals
 * API.REQUEST_STATUS_OK, and Data holds the "data" object if one is present. A null reply gives Ok
 * false and no data. GetField and DataContains return null or false when Data is missing.
 */
using System;
using SimpleJSONExt;

namespace DorsaLor.Network.API
{
	public class ApiResponse : EventArgs
	{
		public ApiResponse (JSONClass result)
		{
			if (result == null)
			{
				Ok = false;
				Data = null;
				return;
			}

			{
				if (result.ContainsKey("status"))
				{
					string str = ((string)result["status"]).ToUpper();
					this.Ok = string.Equals(str, API.REQUEST_STATUS_OK); 
					if (result.ContainsKey("data"))
					{
						// The as cast leaves Data null when "data" is not an object.
						this.Data = result["data"] as JSONClass;
					}
				}
				else
				{
					Ok = false;	
				}
			}
		}

		public ApiResponse(string command, JSONClass result) : this(result)
		{
			Command = command;
		}

		public ApiResponse (string command) : this ((JSONClass)null)
		{
			Command = command;
		}

		public bool Ok { get; internal set; }
		public JSONClass Data { get; internal set; }
		public string Command { get; internal set; }


		public JSONNode GetField(string name)
		{
			return (Data != null) ? (Data.ContainsKey(name) ? Data[name] : null) : null;
		}

		public bool HasData()
		{
			return Data != null;
		}

		public bool DataContains(string name)
		{
			return Data != null && Data.ContainsKey (name);
		}
	}
}
