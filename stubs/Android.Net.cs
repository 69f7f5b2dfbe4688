// Stand-in for Android.Net of Mono.Android: Uri, parsed from its string.
using System;

namespace Android.Net
{
	/// <summary>
	/// A URI reference; Parse accepts any string, as Android does, and the parts are read from it.
	/// </summary>
	public class Uri : Java.Lang.Object
	{
		readonly string text;

		Uri(string text)
		{
			this.text = text;
		}

		public static Uri Parse(string uriString)
		{
			if (uriString == null)
			{
				throw new ArgumentNullException("uriString");
			}
			return new Uri(uriString);
		}

		/// <summary>
		/// The part before the first ':' (when it is a valid scheme), else null.
		/// </summary>
		public string Scheme
		{
			get
			{
				int colon = text.IndexOf(':');
				if (colon <= 0 || !char.IsLetter(text[0]))
				{
					return null;
				}
				for (int i = 1; i < colon; i++)
				{
					char c = text[i];
					if (!char.IsLetterOrDigit(c) && c != '+' && c != '-' && c != '.')
					{
						return null;
					}
				}
				return text.Substring(0, colon);
			}
		}

		System.Uri Absolute
		{
			get
			{
				System.Uri uri;
				return System.Uri.TryCreate(text, UriKind.Absolute, out uri) ? uri : null;
			}
		}

		public string Host
		{
			get
			{
				System.Uri uri = Absolute;
				return uri == null || uri.Host.Length == 0 ? null : uri.Host;
			}
		}

		public string Path
		{
			get
			{
				System.Uri uri = Absolute;
				return uri == null ? null : System.Uri.UnescapeDataString(uri.AbsolutePath);
			}
		}

		public override string ToString()
		{
			return text;
		}

		public override bool Equals(object obj)
		{
			Uri other = obj as Uri;
			return other != null && other.text == text;
		}

		public override int GetHashCode()
		{
			return text.GetHashCode();
		}
	}
}
