// Stand-in for Unity's UnityEngine.Color (engine not available): an RGBA float colour with Unity's operators and named colours.
using System;
using System.Globalization;

namespace UnityEngine
{
	[Serializable]
	public struct Color : IEquatable<Color>
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public Color(float r, float g, float b) : this(r, g, b, 1f) { }

		public static Color white => new Color(1f, 1f, 1f, 1f);
		public static Color black => new Color(0f, 0f, 0f, 1f);
		public static Color red => new Color(1f, 0f, 0f, 1f);
		public static Color green => new Color(0f, 1f, 0f, 1f);
		public static Color blue => new Color(0f, 0f, 1f, 1f);
		public static Color cyan => new Color(0f, 1f, 1f, 1f);
		public static Color yellow => new Color(1f, 0.921568632f, 0.0156862754f, 1f);
		public static Color clear => new Color(0f, 0f, 0f, 0f);

		public static Color Lerp(Color a, Color b, float t)
		{
			t = Mathf.Clamp01(t);
			return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
		}

		public static Color operator +(Color a, Color b) => new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a);
		public static Color operator -(Color a, Color b) => new Color(a.r - b.r, a.g - b.g, a.b - b.b, a.a - b.a);
		public static Color operator *(Color a, Color b) => new Color(a.r * b.r, a.g * b.g, a.b * b.b, a.a * b.a);
		public static Color operator *(Color a, float f) => new Color(a.r * f, a.g * f, a.b * f, a.a * f);
		public static Color operator *(float f, Color a) => new Color(a.r * f, a.g * f, a.b * f, a.a * f);
		public static Color operator /(Color a, float f) => new Color(a.r / f, a.g / f, a.b / f, a.a / f);

		// Unity compares colours as 4D vectors, approximately.
		public static bool operator ==(Color x, Color y)
		{
			float dr = x.r - y.r, dg = x.g - y.g, db = x.b - y.b, da = x.a - y.a;
			return dr * dr + dg * dg + db * db + da * da < 9.99999944E-11f;
		}
		public static bool operator !=(Color x, Color y) => !(x == y);

		public static implicit operator Vector4(Color c) => new Vector4(c.r, c.g, c.b, c.a);
		public static implicit operator Color(Vector4 v) => new Color(v.x, v.y, v.z, v.w);

		public bool Equals(Color other) => r.Equals(other.r) && g.Equals(other.g) && b.Equals(other.b) && a.Equals(other.a);
		public override bool Equals(object other) => other is Color c && Equals(c);
		public override int GetHashCode() => r.GetHashCode() ^ (g.GetHashCode() << 2) ^ (b.GetHashCode() >> 2) ^ (a.GetHashCode() >> 1);

		public override string ToString() =>
			string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
	}

	/// <summary>Stand-in for Unity's Color32: an RGBA colour of bytes.</summary>
	[Serializable]
	public struct Color32
	{
		public byte r;
		public byte g;
		public byte b;
		public byte a;

		public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }

		public static implicit operator Color32(Color c) => new Color32(ToByte(c.r), ToByte(c.g), ToByte(c.b), ToByte(c.a));
		public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);

		static byte ToByte(float f) => (byte)Math.Round(Mathf.Clamp01(f) * 255f);

		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "RGBA({0}, {1}, {2}, {3})", r, g, b, a);
	}

	/// <summary>Stand-in for Unity's ColorUtility: HTML colour strings.</summary>
	public static class ColorUtility
	{
		/// <summary>
		/// Reads "#RGB", "#RGBA", "#RRGGBB", "#RRGGBBAA" or one of Unity's colour names (red, cyan, ...).
		/// On failure it returns false and gives a colour of all zeros.
		/// </summary>
		public static bool TryParseHtmlString(string htmlString, out Color color)
		{
			color = new Color(0f, 0f, 0f, 0f);
			if (string.IsNullOrEmpty(htmlString)) return false;
			if (htmlString[0] != '#')
			{
				string hex = NamedColor(htmlString.ToLowerInvariant());
				if (hex == null) return false;
				htmlString = hex;
			}
			string s = htmlString.Substring(1);
			foreach (char ch in s)
				if (!Uri.IsHexDigit(ch)) return false;
			if (s.Length == 3 || s.Length == 4)
			{
				string expanded = "";
				foreach (char ch in s) expanded += new string(ch, 2);
				s = expanded;
			}
			if (s.Length != 6 && s.Length != 8) return false;
			byte Part(int i) => byte.Parse(s.Substring(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
			color = new Color32(Part(0), Part(1), Part(2), s.Length == 8 ? Part(3) : (byte)255);
			return true;
		}

		static string NamedColor(string name)
		{
			switch (name)
			{
				case "red": return "#FF0000FF";
				case "cyan": return "#00FFFFFF";
				case "aqua": return "#00FFFFFF";
				case "blue": return "#0000FFFF";
				case "darkblue": return "#0000A0FF";
				case "lightblue": return "#ADD8E6FF";
				case "purple": return "#800080FF";
				case "yellow": return "#FFFF00FF";
				case "lime": return "#00FF00FF";
				case "fuchsia": return "#FF00FFFF";
				case "magenta": return "#FF00FFFF";
				case "white": return "#FFFFFFFF";
				case "silver": return "#C0C0C0FF";
				case "grey": return "#808080FF";
				case "gray": return "#808080FF";
				case "black": return "#000000FF";
				case "orange": return "#FFA500FF";
				case "brown": return "#A52A2AFF";
				case "maroon": return "#800000FF";
				case "green": return "#008000FF";
				case "olive": return "#808000FF";
				case "navy": return "#000080FF";
				case "teal": return "#008080FF";
				default: return null;
			}
		}
	}
}
