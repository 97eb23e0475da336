// Stand-in for Unity's UnityEngine.WWWForm (engine not available): form fields encoded as Unity does,
// application/x-www-form-urlencoded when no binary data was added, multipart/form-data otherwise. Also
// holds the URL escaping that WWW and UnityWebRequest share.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class WWWForm
	{
		readonly List<string> names = new List<string>();
		readonly List<byte[]> values = new List<byte[]>();
		readonly List<string> fileNames = new List<string>();
		readonly List<string> types = new List<string>();
		readonly string boundary = "----" + Guid.NewGuid().ToString("N");
		bool containsFiles;

		/// <summary>
		/// Unity's AddField also takes an optional Encoding for the value. This one always encodes
		/// as UTF-8 and labels the part utf-8.
		/// </summary>
		public void AddField(string fieldName, string value)
		{
			names.Add(fieldName);
			values.Add(Encoding.UTF8.GetBytes(value ?? ""));
			fileNames.Add(null);
			types.Add("text/plain; charset=\"utf-8\"");
		}

		public void AddField(string fieldName, int i)
		{
			AddField(fieldName, i.ToString());
		}

		public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
		{
			containsFiles = true;
			names.Add(fieldName);
			values.Add(contents);
			fileNames.Add(fileName ?? fieldName + ".dat");
			types.Add(mimeType ?? "application/octet-stream");
		}

		public Dictionary<string, string> headers
		{
			get
			{
				return new Dictionary<string, string>
				{
					{ "Content-Type", containsFiles ? "multipart/form-data; boundary=\"" + boundary + "\"" : "application/x-www-form-urlencoded" }
				};
			}
		}

		public byte[] data
		{
			get
			{
				var stream = new MemoryStream();
				if (containsFiles)
				{
					for (int i = 0; i < names.Count; i++)
					{
						string head = "--" + boundary + "\r\nContent-Type: " + types[i] + "\r\nContent-disposition: form-data; name=\"" + names[i] + "\""
							+ (fileNames[i] != null ? "; filename=\"" + fileNames[i] + "\"" : "") + "\r\n\r\n";
						Write(stream, head);
						stream.Write(values[i], 0, values[i].Length);
						Write(stream, "\r\n");
					}
					Write(stream, "--" + boundary + "--\r\n");
				}
				else
				{
					for (int i = 0; i < names.Count; i++)
						Write(stream, (i > 0 ? "&" : "") + UrlEncode(names[i]) + "=" + UrlEncode(Encoding.UTF8.GetString(values[i])));
				}
				return stream.ToArray();
			}
		}

		static void Write(Stream stream, string s)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(s);
			stream.Write(bytes, 0, bytes.Length);
		}

		const string Forbidden = "@&;:<>=?\"'/\\!#%+$,{}|^[]`";

		/// <summary>Unity's URL escaping: space as '+', reserved, control and non-ASCII bytes as lower-case %xx.</summary>
		internal static string UrlEncode(string s)
		{
			if (s == null) return null;
			var sb = new StringBuilder();
			foreach (byte b in Encoding.UTF8.GetBytes(s))
			{
				if (b == ' ') sb.Append('+');
				else if (b < 32 || b > 126 || Forbidden.IndexOf((char)b) >= 0) sb.Append('%').Append(b.ToString("x2"));
				else sb.Append((char)b);
			}
			return sb.ToString();
		}

		internal static string UrlDecode(string s)
		{
			if (s == null) return null;
			var bytes = new List<byte>();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] == '+') bytes.Add((byte)' ');
				else if (s[i] == '%' && i + 2 < s.Length && Uri.IsHexDigit(s[i + 1]) && Uri.IsHexDigit(s[i + 2]))
				{
					bytes.Add(Convert.ToByte(s.Substring(i + 1, 2), 16));
					i += 2;
				}
				else
				{
					int n = char.IsHighSurrogate(s[i]) && i + 1 < s.Length ? 2 : 1;
					bytes.AddRange(Encoding.UTF8.GetBytes(s.Substring(i, n)));
					i += n - 1;
				}
			}
			return Encoding.UTF8.GetString(bytes.ToArray());
		}
	}
}
