// Stand-in for SQL Server, which can't be had here: a small TDS 7.4 server on 127.0.0.1, without
// encryption, that runs each batch and call on one SQLite file through System.Data.SQLite, so that
// System.Data.SqlClient and SqlProvider run unchanged. It keeps stored procedures itself.
// dotnet run --project stubs/SqlServer -- <port> <sqlite file>
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

SQLiteConnection db = new SQLiteConnection("Data Source=" + args[1]);
db.Open();
Dictionary<string, string> procs = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
byte[] collation = Convert.FromHexString("0904D00034");
TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
listener.Start();
while (true)
{
	TcpClient client = listener.AcceptTcpClient();
	new Thread(() => Serve(client)).Start();
}

void Serve(TcpClient pClient)
{
	using NetworkStream s = pClient.GetStream();
	try
	{
		while (true)
		{
			// A message: packets of an 8-byte header and data, until status bit 0x01.
			MemoryStream message = new MemoryStream();
			byte[] header = new byte[8];
			do
			{
				s.ReadExactly(header);
				byte[] part = new byte[(header[2] << 8 | header[3]) - 8];
				s.ReadExactly(part);
				message.Write(part);
			} while ((header[1] & 1) == 0);
			byte[] data = message.ToArray();
			MemoryStream reply = new MemoryStream();
			BinaryWriter w = new BinaryWriter(reply);
			lock (db)
			{
				try
				{
					Answer(w, header[0], data);
				}
				catch (SQLiteException e)
				{
					Error(w, e.ErrorCode, e.Message);
					Done(w, header[0] == 3 ? 0xFE : 0xFD, 2, -1);
				}
			}
			Send(s, reply.ToArray());
		}
	}
	catch (IOException)
	{
	}
}

void Answer(BinaryWriter w, byte pType, byte[] pData)
{
	if (pType == 0x12)
	{
		// PRELOGIN: version, encryption not supported.
		w.Write(Convert.FromHexString("00000B000601001100" + "01" + "FF" + "0F0010390000" + "02"));
		return;
	}
	if (pType == 0x10)
	{
		// LOGIN7: collation ENVCHANGE, LOGINACK, DONE.
		w.Write(Convert.FromHexString("E308000705"));
		w.Write(collation);
		w.Write(Convert.FromHexString("00" + "AD3200017400000414"));
		w.Write(Encoding.Unicode.GetBytes("Microsoft SQL Server"));
		w.Write(Convert.FromHexString("0F001039"));
		Done(w, 0xFD, 0, -1);
		return;
	}
	// Batch, RPC and transaction requests begin with a header block that gives its own length.
	BinaryReader r = new BinaryReader(new MemoryStream(pData));
	r.ReadBytes(r.ReadInt32() - 4);
	if (pType == 0x01)
	{
		string sql = Encoding.Unicode.GetString(r.ReadBytes(pData.Length));
		Match create = Regex.Match(sql, @"^\s*CREATE\s+PROC(?:EDURE)?\s+(\S+).*?\bAS\b(.*)$", RegexOptions.Singleline | RegexOptions.IgnoreCase);
		if (create.Success)
		{
			procs[create.Groups[1].Value] = create.Groups[2].Value;
			Done(w, 0xFD, 0, -1);
		}
		else
		{
			Done(w, 0xFD, 0, Exec(w, sql, new Dictionary<string, object>(), 0xFD));
		}
	}
	else if (pType == 0x03)
	{
		Call(w, r, pData.Length);
	}
	else if (pType == 0x0E)
	{
		// Transaction manager: 5 begin, 7 commit, 8 rollback; the ENVCHANGE carries descriptor 1.
		ushort request = r.ReadUInt16();
		using SQLiteCommand cmd = Command(request == 5 ? "BEGIN" : request == 7 ? "COMMIT" : "ROLLBACK", new Dictionary<string, object>());
		cmd.ExecuteNonQuery();
		string descriptor = "0100000000000000";
		w.Write(Convert.FromHexString(request == 5 ? "E30B000808" + descriptor + "00" : "E30B00" + (request == 7 ? "09" : "0A") + "0008" + descriptor));
		Done(w, 0xFD, 0, -1);
	}
}

// RPC: sp_executesql (procedure id 10) or a stored procedure that a batch created, by name.
void Call(BinaryWriter w, BinaryReader r, int pLength)
{
	ushort nameLength = r.ReadUInt16();
	string name = nameLength == 0xFFFF ? null : Encoding.Unicode.GetString(r.ReadBytes(nameLength * 2));
	r.ReadBytes(name == null ? 4 : 2);
	string body = null;
	Dictionary<string, object> values = new Dictionary<string, object>();
	while (r.BaseStream.Position < pLength)
	{
		string parameter = Encoding.Unicode.GetString(r.ReadBytes(r.ReadByte() * 2));
		r.ReadByte();
		object value = Value(r);
		if (parameter.Length > 0)
		{
			values[parameter] = value;
		}
		else
		{
			// sp_executesql's @stmt, then @params, come with no names.
			body ??= (string)value;
		}
	}
	int status = 0;
	if (name == null)
	{
		Done(w, 0xFF, 1, Exec(w, body, values, 0xFF));
	}
	else if (procs.TryGetValue(name, out body))
	{
		Match m = Regex.Match(body, @"^(.*?)(?:\bRETURN\s+(.*?))?[;\s]*$", RegexOptions.Singleline | RegexOptions.IgnoreCase);
		Done(w, 0xFF, 1, Exec(w, m.Groups[1].Value, values, 0xFF));
		if (m.Groups[2].Success)
		{
			using SQLiteCommand cmd = Command("SELECT " + m.Groups[2].Value, values);
			status = Convert.ToInt32(cmd.ExecuteScalar());
		}
	}
	else
	{
		Error(w, 2812, "Could not find stored procedure '" + name + "'.");
		Done(w, 0xFE, 2, -1);
		return;
	}
	w.Write((byte)0x79);
	w.Write(status);
	Done(w, 0xFE, 0, -1);
}

object Value(BinaryReader r)
{
	byte type = r.ReadByte();
	if (type == 0xE7)
	{
		r.ReadBytes(7);
		ushort length = r.ReadUInt16();
		return length == 0xFFFF ? DBNull.Value : Encoding.Unicode.GetString(r.ReadBytes(length));
	}
	r.ReadByte();
	byte[] b = r.ReadBytes(r.ReadByte());
	if (b.Length == 0)
	{
		return DBNull.Value;
	}
	if (type == 0x6D)
	{
		return b.Length == 4 ? BitConverter.ToSingle(b) : BitConverter.ToDouble(b);
	}
	return b.Length == 8 ? BitConverter.ToInt64(b) : b.Length == 4 ? BitConverter.ToInt32(b) : b.Length == 2 ? BitConverter.ToInt16(b) : b[0];
}

// Runs the statements, sends each result set, and gives the count of changed rows (-1 for none).
long Exec(BinaryWriter w, string pSql, Dictionary<string, object> pValues, byte pDone)
{
	using SQLiteCommand cmd = Command(pSql, pValues);
	using SQLiteDataReader reader = cmd.ExecuteReader();
	do
	{
		if (reader.FieldCount == 0)
		{
			continue;
		}
		// Kinds: 0 int (SQLite gives declared INT columns as Int64), 1 bigint, 2 float, 3 nvarchar.
		int[] kinds = new int[reader.FieldCount];
		w.Write((byte)0x81);
		w.Write((ushort)kinds.Length);
		for (int i = 0; i < kinds.Length; i++)
		{
			string declared = reader.GetDataTypeName(i).ToUpperInvariant();
			Type t = reader.GetFieldType(i);
			kinds[i] = declared.Contains("INT") && !declared.Contains("BIGINT") ? 0 : t == typeof(long) ? 1 : t == typeof(double) ? 2 : 3;
			w.Write(0);
			w.Write((ushort)1);
			w.Write(Convert.FromHexString(new string[] { "2604", "2608", "6D08", "E7401F" }[kinds[i]]));
			if (kinds[i] == 3)
			{
				w.Write(collation);
			}
			string column = reader.GetName(i);
			column = column.Substring(0, Math.Min(column.Length, 128));
			w.Write((byte)column.Length);
			w.Write(Encoding.Unicode.GetBytes(column));
		}
		long rows = 0;
		while (reader.Read())
		{
			rows++;
			w.Write((byte)0xD1);
			for (int i = 0; i < kinds.Length; i++)
			{
				object v = reader.GetValue(i);
				if (v is DBNull)
				{
					w.Write(kinds[i] == 3 ? new byte[] { 0xFF, 0xFF } : new byte[] { 0 });
				}
				else if (kinds[i] == 3)
				{
					byte[] text = Encoding.Unicode.GetBytes(Convert.ToString(v));
					w.Write((ushort)text.Length);
					w.Write(text);
				}
				else
				{
					w.Write((byte)(kinds[i] == 0 ? 4 : 8));
					w.Write(kinds[i] == 0 ? BitConverter.GetBytes(Convert.ToInt32(v)) : kinds[i] == 1 ? BitConverter.GetBytes(Convert.ToInt64(v)) : BitConverter.GetBytes(Convert.ToDouble(v)));
				}
			}
		}
		Done(w, pDone, 0x11, rows, 0xC1);
	} while (reader.NextResult());
	return reader.RecordsAffected;
}

SQLiteCommand Command(string pSql, Dictionary<string, object> pValues)
{
	SQLiteCommand cmd = new SQLiteCommand(pSql, db);
	foreach (KeyValuePair<string, object> v in pValues)
	{
		cmd.Parameters.AddWithValue(v.Key, v.Value);
	}
	return cmd;
}

// DONE, DONEPROC or DONEINPROC; a count of 0 or more is sent with the count flag.
void Done(BinaryWriter w, int pToken, int pStatus, long pCount, int pCommand = 0)
{
	w.Write((byte)pToken);
	w.Write((ushort)(pCount >= 0 ? pStatus | 0x10 : pStatus));
	w.Write((ushort)pCommand);
	w.Write(Math.Max(pCount, 0));
}

void Error(BinaryWriter w, int pNumber, string pMessage)
{
	byte[] text = Encoding.Unicode.GetBytes(pMessage);
	w.Write((byte)0xAA);
	w.Write((ushort)(4 + 1 + 1 + 2 + text.Length + 1 + 1 + 4));
	w.Write(pNumber);
	w.Write((byte)1);
	w.Write((byte)16);
	w.Write((ushort)pMessage.Length);
	w.Write(text);
	w.Write((ushort)0);
	w.Write(0);
}

// Sends a reply in packets of at most 4096 bytes; the last has status 0x01.
void Send(NetworkStream s, byte[] pData)
{
	int offset = 0;
	byte id = 1;
	do
	{
		int n = Math.Min(4088, pData.Length - offset);
		s.Write(new byte[] { 4, (byte)(offset + n == pData.Length ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0, id++, 0 });
		s.Write(pData, offset, n);
		offset += n;
	} while (offset < pData.Length);
}
