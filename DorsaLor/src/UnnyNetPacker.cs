using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using SimpleJSONExt;
using UnityEngine;

/// <summary>
/// Packs the arguments of a net view's RPC behind the 3-byte header (net id, command) and
/// unpacks them again, keeping each argument's type: every argument is a type byte and its
/// value, little-endian. An enum travels as its underlying number, a JSONClass as its text.
/// Unpacked argument arrays come from a pool: the receiver gives them back with
/// PutMessageBackToBuffer once the message is applied.
/// </summary>
public static class UnnyNetPacker
{
	public const int c_HeaderSize = 3;
	private const int c_PoolMaxArgs = 16;

	private enum ArgType : byte
	{
		Null,
		Byte,
		SByte,
		Short,
		UShort,
		Int,
		UInt,
		Long,
		Float,
		Double,
		Bool,
		String,
		Vector3Short,
		Vector3,
		Quaternion,
		Json,
		Bytes
	}

	private static Stack<object[]>[] m_Pool;

	/// <summary>
	/// Makes the pools of argument arrays, one a count (1 to c_PoolMaxArgs).
	/// </summary>
	public static void InitBuffer()
	{
		if (m_Pool != null)
			return;
		m_Pool = new Stack<object[]>[c_PoolMaxArgs + 1];
		for (int i = 0; i <= c_PoolMaxArgs; i++)
			m_Pool[i] = new Stack<object[]>();
	}

	/// <summary>
	/// The message bytes with the header left free (bytes 0-2) for the caller; size is the whole
	/// length.
	/// </summary>
	public static byte[] PackObject(out int size, params object[] args)
	{
		using (MemoryStream stream = new MemoryStream())
		using (BinaryWriter writer = new BinaryWriter(stream))
		{
			writer.Write(new byte[c_HeaderSize]);
			if (args != null)
			{
				for (int i = 0; i < args.Length; i++)
					Write(writer, args[i]);
			}
			writer.Flush();
			size = (int)stream.Length;
			return stream.ToArray();
		}
	}

	private static void Write(BinaryWriter writer, object arg)
	{
		if (arg is Enum)
			arg = Convert.ChangeType(arg, Enum.GetUnderlyingType(arg.GetType()));

		if (arg == null) { writer.Write((byte)ArgType.Null); }
		else if (arg is byte) { writer.Write((byte)ArgType.Byte); writer.Write((byte)arg); }
		else if (arg is sbyte) { writer.Write((byte)ArgType.SByte); writer.Write((sbyte)arg); }
		else if (arg is short) { writer.Write((byte)ArgType.Short); writer.Write((short)arg); }
		else if (arg is ushort) { writer.Write((byte)ArgType.UShort); writer.Write((ushort)arg); }
		else if (arg is int) { writer.Write((byte)ArgType.Int); writer.Write((int)arg); }
		else if (arg is uint) { writer.Write((byte)ArgType.UInt); writer.Write((uint)arg); }
		else if (arg is long) { writer.Write((byte)ArgType.Long); writer.Write((long)arg); }
		else if (arg is float) { writer.Write((byte)ArgType.Float); writer.Write((float)arg); }
		else if (arg is double) { writer.Write((byte)ArgType.Double); writer.Write((double)arg); }
		else if (arg is bool) { writer.Write((byte)ArgType.Bool); writer.Write((bool)arg); }
		else if (arg is string) { writer.Write((byte)ArgType.String); WriteText(writer, (string)arg); }
		else if (arg is Vector3Short)
		{
			Vector3Short v = (Vector3Short)arg;
			writer.Write((byte)ArgType.Vector3Short);
			writer.Write(v.x);
			writer.Write(v.y);
			writer.Write(v.z);
		}
		else if (arg is Vector3)
		{
			Vector3 v = (Vector3)arg;
			writer.Write((byte)ArgType.Vector3);
			writer.Write(v.x);
			writer.Write(v.y);
			writer.Write(v.z);
		}
		else if (arg is Quaternion)
		{
			Quaternion q = (Quaternion)arg;
			writer.Write((byte)ArgType.Quaternion);
			writer.Write(q.x);
			writer.Write(q.y);
			writer.Write(q.z);
			writer.Write(q.w);
		}
		else if (arg is JSONNode) { writer.Write((byte)ArgType.Json); WriteText(writer, arg.ToString()); }
		else if (arg is byte[])
		{
			byte[] bytes = (byte[])arg;
			writer.Write((byte)ArgType.Bytes);
			writer.Write((ushort)bytes.Length);
			writer.Write(bytes);
		}
		else
		{
			throw new ArgumentException("UnnyNetPacker: can't pack " + arg.GetType());
		}
	}

	private static void WriteText(BinaryWriter writer, string text)
	{
		byte[] bytes = Encoding.UTF8.GetBytes(text);
		writer.Write((ushort)bytes.Length);
		writer.Write(bytes);
	}

	/// <summary>
	/// The arguments after the header of the first dataSize bytes; count is how many there are.
	/// Null (count 0) for a message that does not unpack.
	/// </summary>
	public static object[] UnpackObject(byte[] data, int dataSize, out int count)
	{
		List<object> args = new List<object>();
		try
		{
			using (BinaryReader reader = new BinaryReader(new MemoryStream(data, c_HeaderSize, dataSize - c_HeaderSize)))
			{
				while (reader.BaseStream.Position < reader.BaseStream.Length)
					args.Add(Read(reader));
			}
		}
		catch (Exception e)
		{
			Debug.LogError("UnnyNetPacker: broken message: " + e.Message);
			count = 0;
			return null;
		}

		count = args.Count;
		object[] result = TakeArray(count);
		args.CopyTo(result);
		return result;
	}

	private static object Read(BinaryReader reader)
	{
		ArgType type = (ArgType)reader.ReadByte();
		switch (type)
		{
			case ArgType.Null: return null;
			case ArgType.Byte: return reader.ReadByte();
			case ArgType.SByte: return reader.ReadSByte();
			case ArgType.Short: return reader.ReadInt16();
			case ArgType.UShort: return reader.ReadUInt16();
			case ArgType.Int: return reader.ReadInt32();
			case ArgType.UInt: return reader.ReadUInt32();
			case ArgType.Long: return reader.ReadInt64();
			case ArgType.Float: return reader.ReadSingle();
			case ArgType.Double: return reader.ReadDouble();
			case ArgType.Bool: return reader.ReadBoolean();
			case ArgType.String: return ReadText(reader);
			case ArgType.Vector3Short: return new Vector3Short(reader.ReadInt16(), reader.ReadInt16(), reader.ReadInt16());
			case ArgType.Vector3: return new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
			case ArgType.Quaternion: return new Quaternion(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
			case ArgType.Json: return JSONNode.Parse(ReadText(reader));
			case ArgType.Bytes: return reader.ReadBytes(reader.ReadUInt16());
			default: throw new InvalidDataException("unknown argument type " + (byte)type);
		}
	}

	private static string ReadText(BinaryReader reader)
	{
		int length = reader.ReadUInt16();
		return Encoding.UTF8.GetString(reader.ReadBytes(length));
	}

	private static object[] TakeArray(int count)
	{
		InitBuffer();
		if (count <= c_PoolMaxArgs && m_Pool[count].Count > 0)
			return m_Pool[count].Pop();
		return new object[count];
	}

	/// <summary>
	/// Gives an unpacked argument array back to the pool, emptied.
	/// </summary>
	public static void PutMessageBackToBuffer(object[] data, int size)
	{
		if (data == null || data.Length != size || size > c_PoolMaxArgs)
			return;
		InitBuffer();
		Array.Clear(data, 0, data.Length);
		m_Pool[size].Push(data);
	}
}
