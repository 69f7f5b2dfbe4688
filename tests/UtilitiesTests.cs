/*
 * Exercises the engine's utility classes through xUnit facts: compression round trips and header
 * checks, ArrayHelper conversions, the static Cache keyed by a name string, XmlHelper string
 * builders and file serialization, XmlNode parsing and saving, and the HTTP tracker. Tracker facts
 * start a local TrackerServer that queues each incoming request line, so a fact sends an event and
 * then calls NextRequest to match the query text. File-based facts write to unique temp paths from
 * TempFile and delete them in finally blocks.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Delta.Utilities.Compression;
using Delta.Utilities.Helpers;
using Delta.Utilities.Tracker;
using Delta.Utilities.Tracker.Simple;
using Delta.Utilities.Xml;
using Xunit;

namespace Delta.Tests
{
	/// <summary>
	/// The utilities' jobs: compression, ArrayHelper, Cache, XmlHelper, XmlNode and the
	/// tracker, each through the engine's own classes, then the error paths and branches they
	/// rest on.
	/// </summary>
	public class UtilitiesTests
	{
		#region Jobs
		[Fact]
		public void SimpleCompressionRoundTripsBytesBehindZipdHeader()
		{
			// The long run of one letter compresses well, so the packed result can be required to
			// be under a tenth of the 10003 input bytes, that is under 1000.
			byte[] data = Encoding.ASCII.GetBytes(new string('a', 10000) + "xyz");
			byte[] packed = SimpleCompression.Compress(data);
			// The header is four ASCII marker bytes followed by the original length as a 32-bit
			// int at offset 4.
			Assert.Equal("ZIPD", Encoding.ASCII.GetString(packed, 0, 4));
			Assert.Equal(data.Length, BitConverter.ToInt32(packed, 4));
			Assert.True(packed.Length < data.Length / 10);
			Assert.Equal(data, SimpleCompression.DeCompress(packed));
		}

		[Fact]
		public void ArrayHelperSubArraysResizingConversionsAndComparisons()
		{
			// Runs ArrayHelper's own nested Tests first, so a failure there fails this fact too.
			RunNestedTests(typeof(ArrayHelper));
			byte[] bytes = ArrayHelper.ConvertIntArrayToByteArray(new[] { 1, 256, -1 });
			// Each int becomes four little-endian bytes: 256 gives 0,1,0,0 and -1 gives four 255s.
			Assert.Equal(new byte[] { 1, 0, 0, 0, 0, 1, 0, 0, 255, 255, 255, 255 }, bytes);
			Assert.Equal(new[] { 1, 256, -1 }, ArrayHelper.ConvertByteArrayToIntArray(bytes));
			Assert.Equal("AB", ArrayHelper.ConvertByteArrayToString(new byte[] { 65, 66 }));
			Assert.Equal("1, 2, 3", ArrayHelper.ConvertArrayToString(new[] { 1, 2, 3 }));
		}

		[Fact]
		public void CacheComputesOnceServesFromCacheAndClearsAfterFlushTime()
		{
			int calls = 0;
			// Counting calls lets the fact tell a freshly computed value from one served by the
			// cache.
			Cache<string, int>.CustomCodeDelegate length = text =>
			{
				calls++;
				return text.Length;
			};
			TimeSpan flushTime = TimeSpan.FromMilliseconds(300);
			// The first call computes and stores 3 for "abc" under "Length"; the second, well
			// inside 300 ms, returns the stored value, so calls stays 1.
			Assert.Equal(3, Cache<string, int>.GetCachedData("abc", flushTime, "Length", length));
			Assert.Equal(3, Cache<string, int>.GetCachedData("abc", flushTime, "Length", length));
			Assert.Equal(1, calls);
			// 400 ms is past the 300 ms flush time, so the next request computes again and calls
			// reaches 2.
			Thread.Sleep(400);
			Assert.Equal(3, Cache<string, int>.GetCachedData("abc", flushTime, "Length", length));
			Assert.Equal(2, calls);
		}

		[Fact]
		public void XmlHelperSerializesToFileAndBuildsWellFormedXml()
		{
			string path = TempFile();
			try
			{
				// The name holds angle brackets that must be escaped on write and restored on
				// read.
				XmlHelper.Serialize(path, new SavedItem { Name = "Sword <1>", Count = 3 });
				var loaded = (SavedItem)XmlHelper.Deserialize(path, typeof(SavedItem));
				Assert.Equal("Sword <1>", loaded.Name);
				Assert.Equal(3, loaded.Count);
			}
			finally
			{
				File.Delete(path);
			}

			// The integer arguments are indent depths; loading the text into XmlDocument proves
			// the helpers produce well-formed XML.
			string text = XmlHelper.AddDeclaration("1.0", "utf-8") + "\n" +
				XmlHelper.AddAttribute("COLLADA", new[] { "version" }, new[] { "1.4.1" }) + "\n" +
				XmlHelper.AddTag("asset", 1) + "\n" +
				XmlHelper.AddElement("author", XmlHelper.ConvertToXmlSpecialCharacters("Tom & \"Jerry\""), 2) + "\n" +
				XmlHelper.AddAttributeEnd("unit", new[] { "meter", "name" }, new[] { "0.0254", "inch" }, 2) + "\n" +
				XmlHelper.AddAttributeElement("positions", new[] { "id" }, new[] { "x" }, "0 1 2", 2) + "\n" +
				XmlHelper.AddTagEnd("asset", 1) + "\n" +
				XmlHelper.AddTagEnd("COLLADA");
			var document = new System.Xml.XmlDocument();
			document.LoadXml(text);
			Assert.Equal("1.4.1", document.DocumentElement.GetAttribute("version"));
			// The escaped ampersand and quotes come back as the original text once parsed.
			Assert.Equal("Tom & \"Jerry\"", document.SelectSingleNode("/COLLADA/asset/author").InnerText);
			Assert.Equal("inch", document.SelectSingleNode("/COLLADA/asset/unit/@name").Value);
			Assert.Equal("0 1 2", document.SelectSingleNode("/COLLADA/asset/positions[@id='x']").InnerText);
		}

		[Fact]
		public void XmlNodeLoadsSnippetAndFileReadsAddsSavesAndLoadsAgain()
		{
			// The tabs and newlines between elements must not become children; Child has exactly
			// the two Sub nodes.
			XmlNode snippet = XmlNode.LoadSnippet("<Root>\n\t<Child Size=\"12\"><Sub>1</Sub><Sub>2</Sub></Child>\n</Root>");
			Assert.Equal("Root", snippet.Name);
			XmlNode child = snippet.GetChild("Child");
			// The default 0 is returned only if "12" can't be read as an int.
			Assert.Equal(12, child.GetAttributeAs("Size", 0));
			Assert.Equal(new[] { "1", "2" }, Array.ConvertAll(child.Children, node => node.Value));

			string path = TempFile();
			try
			{
				// The declaration and comment precede the root, so LoadFile has to skip them to
				// reach Settings.
				File.WriteAllText(path, "<?xml version=\"1.0\"?>\n<!-- settings -->\n<Settings Name=\"Game\">" +
					"<IsSoundEnabled>False</IsSoundEnabled></Settings>");
				XmlNode settings = XmlNode.LoadFile(path);
				Assert.Equal("Game", settings.GetAttribute("Name"));
				// The default is true, so a false result proves "False" was parsed rather than the
				// default used.
				Assert.False(settings.GetChild("IsSoundEnabled").GetValueAs(true));
				settings.AddChild("Resolution").Value = "800, 480";
				settings.AddAttribute("Version", "2");
				settings.Save(path);

				XmlNode reloaded = XmlNode.LoadFile(path);
				// The reloaded root holds IsSoundEnabled and then the added Resolution, in the
				// order they were added.
				Assert.Equal(2, reloaded.Children.Length);
				Assert.Equal("800, 480", reloaded.Children[1].Value);
				Assert.Equal(2, reloaded.GetAttributeAs("Version", 0));
				// Equal XML text shows Save wrote everything LoadFile reads back.
				Assert.Equal(settings.GetXmlText(), reloaded.GetXmlText());
			}
			finally
			{
				File.Delete(path);
			}
		}

		[Fact]
		public void TrackerAndSimpleTrackerSendEventsAsGetQueryToTrackerUrl()
		{
			WebRequest.DefaultWebProxy = null;
			using (var server = new TrackerServer())
			{
				// The arguments map in order to uid, td, ver, pla, et, pl, amt, p1 and p2; the
				// empty last argument adds no ip field.
				var simpleEvent = new Event(7, TimeHelper.TotalMilliseconds, 85, 1, 2, 3, 4, 5, 6, "");
				Assert.True(SimpleTracker.SendData(server.Url, simpleEvent));
				// td is matched with \d+ because it carries the current time in milliseconds.
				Assert.Matches("^GET /game/logevent\\.ashx\\?uid=7&td=\\d+&ver=85&pla=1&et=2&pl=3&amt=4&p1=5&p2=6$",
					server.NextRequest());

				// Version 0.8.5 becomes 85 through ToShortInt, as the ver=85 in the expected query
				// shows.
				Tracker tracker = Tracker.Create(new Config
				{
					Platform = 1,
					UserId = 123456789,
					Version = new Version(0, 8, 5).ToShortInt(),
					TrackerUrl = server.Url,
				});
				try
				{
					tracker.TrackEvent(10, 2, 50, 1, 0);
					Assert.Matches(
						"^GET /game/logevent\\.ashx\\?uid=123456789&td=\\d+&ver=85&pla=1&et=10&pl=2&amt=50&p1=1&p2=0$",
						server.NextRequest());
				}
				finally
				{
					tracker.Dispose();
				}
			}
		}
		#endregion

		#region Error paths and branches
		[Fact]
		public void SimpleCompressionRejectsMissingShortAndNegativeHeaders()
		{
			byte[] packed = SimpleCompression.Compress(new byte[] { 1, 2, 3 });
			// Three bytes are shorter than the eight-byte header and must be rejected.
			Assert.ThrowsAny<Exception>(() => SimpleCompression.DeCompress(new byte[] { 90, 73, 80 }));
			packed[0] = (byte)'X';
			Assert.ThrowsAny<Exception>(() => SimpleCompression.DeCompress(packed));
			packed[0] = (byte)'Z';
			// Byte 7 is the top byte of the little-endian length, so 0x80 makes the stored size
			// negative.
			packed[7] = 0x80;
			Assert.Contains("invalid size", Assert.ThrowsAny<Exception>(() => SimpleCompression.DeCompress(packed)).Message);
			// An empty input still round trips, to an empty array.
			Assert.Empty(SimpleCompression.DeCompress(SimpleCompression.Compress(new byte[0])));
		}

		[Fact]
		public void ArrayHelperRangesNullItemsPartialParsesAndBitPacking()
		{
			var data = new[] { 1, 2, 3, 4 };
			Assert.Equal(new[] { 3, 4 }, data.GetSubArray(2));
			// Start 2 with count 3 runs past the end of the four-item array.
			Assert.Throws<ArgumentOutOfRangeException>(() => data.GetSubArray(2, 3));
			// Null items are counted too, giving 3.
			Assert.Equal(3, ArrayHelper.Count(Sequence("a", null, "c")));
			// Unparsable parts are dropped for ints but become 0 for floats, keeping their
			// position; "1.5" gives 0 as a long.
			Assert.Equal(new[] { 1, 3 }, ArrayHelper.ConvertStringToIntArray("1,x,3"));
			Assert.Equal(new[] { 1.5f, 0f, -2e3f }, ArrayHelper.ConvertStringToFloatArray("1.5, x ,-2e3"));
			Assert.Equal(new long[] { 0, 7 }, ArrayHelper.ConvertStringToLongArray("1.5,7"));
			// Nine flags pack into two bytes: index 0 sets bit 0 of the first byte and index 8
			// sets bit 0 of the second.
			var bools = new[] { true, false, false, false, false, false, false, false, true };
			byte[] packedBools = ArrayHelper.BuildCompressedByteArrayFromBoolArray(bools);
			Assert.Equal(new byte[] { 1, 1 }, packedBools);
			var unpacked = new bool[9];
			ArrayHelper.FillBoolArrayFromCompressedByteArray(unpacked, packedBools);
			Assert.Equal(bools, unpacked);
			int[] single = { 5 };
			// Removing the only item is expected to hand back the same array instance.
			Assert.Same(single, ArrayHelper.RemoveIndex(single, 0));
		}

		[Fact]
		public void CacheSkipsNullInputAndKillsSingleEntries()
		{
			int calls = 0;
			// This overload takes no flush time; the counter prefix shows which call produced each
			// value.
			Cache<string, string>.CustomCodeDelegate numbered = text => (++calls).ToString() + text;
			// A null input returns null without running the delegate.
			Assert.Null(Cache<string, string>.GetCachedData(null, "KillTest", numbered));
			Assert.Equal(0, calls);
			Assert.Equal("1a", Cache<string, string>.GetCachedData("a", "KillTest", numbered));
			Assert.Equal("2b", Cache<string, string>.GetCachedData("b", "KillTest", numbered));
			// Killing "a" drops only that entry, so "b" is still served as "2b" without a new
			// call.
			Cache<string, string>.KillCachedData("a", "KillTest");
			Assert.Equal("3a", Cache<string, string>.GetCachedData("a", "KillTest", numbered));
			Assert.Equal("2b", Cache<string, string>.GetCachedData("b", "KillTest", numbered));
		}

		[Fact]
		public void XmlHelperReleasesFileAfterDeserializeAndBuildsFallbackTags()
		{
			string path = TempFile();
			try
			{
				XmlHelper.Serialize(path, "text");
				Assert.Equal("text", XmlHelper.Deserialize(path, typeof(string)));
				// An exclusive open succeeds only if Deserialize has released its handle on the
				// file.
				using (File.Open(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) {}
			}
			finally
			{
				File.Delete(path);
			}
			// Two attribute names with one value gives an empty element with no attributes.
			Assert.Equal("<a></a>", XmlHelper.AddAttribute("a", new[] { "x", "y" }, new[] { "1" }));
			Assert.Equal("<a x=\"1\"/>", XmlHelper.AddAttributeElement("a", new[] { "x" }, new[] { "1" }, ""));
			Assert.Equal("    <b/>", XmlHelper.AddAttributeEnd("b", new string[0], new string[0], 2));
			// Escaping is not idempotent: the ampersand of an existing entity is escaped again.
			Assert.Equal("&amp;lt;", XmlHelper.ConvertToXmlSpecialCharacters("&lt;"));
		}

		[Fact]
		public void TrackerEncodesCustomIpAndReportsFailedSends()
		{
			WebRequest.DefaultWebProxy = null;
			var customEvent = new Event(1, TimeHelper.TotalMilliseconds, 2, 3, 4, 5, 6, 7, 8, "10.0.0.1 a&b");
			// The ip field is URL-encoded: the space becomes + and the ampersand %26.
			Assert.EndsWith("&p2=8&ip=10.0.0.1+a%26b", customEvent.ToPostString());
			using (var server = new TrackerServer())
			{
				// The request still arrives, but a 500 answer makes SendData return false.
				server.StatusCode = 500;
				Assert.False(SimpleTracker.SendData(server.Url, customEvent));
				Assert.StartsWith("GET /game/logevent.ashx?uid=1&", server.NextRequest());
				Assert.False(SimpleTracker.SendData(server.Url, null));
			}
		}
		#endregion

		#region Helpers
		/// <summary>
		/// Runs every public method of the nested Tests class the engine keeps inside a type.
		/// </summary>
		private static void RunNestedTests(Type owner)
		{
			// Both visibilities are searched, and Activator is allowed a non-public constructor;
			// one instance serves all instance methods, and an exception from any invoked method
			// fails the calling fact.
			Type tests = owner.GetNestedType("Tests", BindingFlags.NonPublic | BindingFlags.Public);
			object instance = Activator.CreateInstance(tests, true);
			foreach (MethodInfo method in tests.GetMethods(BindingFlags.Public | BindingFlags.Instance |
				BindingFlags.Static | BindingFlags.DeclaredOnly))
				method.Invoke(method.IsStatic ? null : instance, null);
		}

		private static IEnumerable<string> Sequence(params string[] items)
		{
			foreach (string item in items)
				yield return item;
		}

		private static string TempFile()
		{
			// A GUID in N format gives each call a distinct name, so files never clash.
			return Path.Combine(Path.GetTempPath(), "DeltaUtilitiesTests-" + Guid.NewGuid().ToString("N") + ".xml");
		}

		public class SavedItem
		{
			public string Name;
			public int Count;
		}

		/// <summary>
		/// A small tracker server on 127.0.0.1 (a free port): records each request line as
		/// "METHOD /path?query" and answers with StatusCode and a short body.
		/// </summary>
		private sealed class TrackerServer : IDisposable
		{
			private readonly HttpListener listener = new HttpListener();
			private readonly BlockingCollection<string> requests = new BlockingCollection<string>();
			public readonly string Url;
			public volatile int StatusCode = 200;

			public TrackerServer()
			{
				// Port 0 lets the OS choose a free port, which is read and released for
				// HttpListener to take.
				var probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				int port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
				listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
				listener.Start();
				// The URL ends in "?" because the query string is appended directly after it.
				Url = "http://127.0.0.1:" + port + "/game/logevent.ashx?";
				Task.Run(Serve);
			}

			private async Task Serve()
			{
				while (true)
				{
					HttpListenerContext context;
					try
					{
						// GetContextAsync throws once Dispose closes the listener, which ends this
						// loop.
						context = await listener.GetContextAsync();
					}
					catch (Exception)
					{
						return;
					}
					// RawUrl keeps the path and query exactly as sent, which the regex checks rely
					// on.
					requests.Add(context.Request.HttpMethod + " " + context.Request.RawUrl);
					byte[] body = Encoding.ASCII.GetBytes("OK");
					// StatusCode is volatile so a value set by the test thread is seen by this
					// loop.
					context.Response.StatusCode = StatusCode;
					context.Response.ContentLength64 = body.Length;
					context.Response.OutputStream.Write(body, 0, body.Length);
					context.Response.Close();
				}
			}

			/// <summary>
			/// The next request received, waiting up to 10 seconds; null if none came.
			/// </summary>
			public string NextRequest()
			{
				string request;
				// If nothing arrives within 10 seconds TryTake fails and request stays null.
				requests.TryTake(out request, TimeSpan.FromSeconds(10));
				return request;
			}

			public void Dispose()
			{
				listener.Close();
			}
		}
		#endregion
	}
}
