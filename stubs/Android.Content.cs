// Stand-in for Android.Content, Android.Content.PM and Android.Content.Res of Mono.Android:
// Context (system services, assets, started activities), Intent, IntentFilter, ContentResolver,
// dialog interfaces, the manifest enums, and AssetManager.
//
// Host side:
// - Assets are the files under AssetManager.BaseFolder (default "<current dir>/assets").
// - Context.StartActivity/StartActivityForResult record the intents in StartedIntents (and the
//   request code in LastRequestCode, -1 for StartActivity); nothing is launched.
// - GetSystemService gives one manager per name for the whole process (system services):
//   "audio", "uimode", "power", "window", "sensor", "input_method", "vibrator", "notification";
//   null for others.
// - StartService runs a service as Android does: one instance per service class for the whole
//   process, made and created (OnCreate) on the first start; every start calls OnStart with the
//   intent and the next start id. Context.GetRunningService(type) gives the instance.
// - Resources are the files under Resources.BaseFolder (default "<program folder>/Resources", an
//   Android project's Resources folder): values/strings.xml and layout/*.xml. Their ids are the
//   constants of the app's Resource class, named by the [assembly: ResourceDesigner] attribute.
//   Inflating a layout makes its elements' views (android.widget.* and android.view.* stand-ins,
//   or the app's view registered with that Java name) and sets android:id and android:text.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml.Linq;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;

namespace Android.Content
{
	public abstract class Context : Java.Lang.Object
	{
		public const string AudioService = "audio";
		public const string InputMethodService = "input_method";
		public const string NotificationService = "notification";
		public const string PowerService = "power";
		public const string SensorService = "sensor";
		public const string UiModeService = "uimode";
		public const string VibratorService = "vibrator";
		public const string WindowService = "window";

		static readonly Dictionary<string, Java.Lang.Object> systemServices = new Dictionary<string, Java.Lang.Object>();
		static readonly AssetManager assets = new AssetManager();
		static readonly ContentResolver contentResolver = new ContentResolver();
		static readonly Resources resources = new Resources();
		static readonly Dictionary<Type, Android.App.Service> runningServices = new Dictionary<Type, Android.App.Service>();
		static int lastStartId;

		readonly List<Intent> startedIntents = new List<Intent>();

		protected Context() { }
		protected Context(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public virtual AssetManager Assets { get { return assets; } }
		public virtual ContentResolver ContentResolver { get { return contentResolver; } }
		public virtual Resources Resources { get { return resources; } }

		public virtual Context ApplicationContext
		{
			get { return Android.App.Application.Context; }
		}

		/// <summary>
		/// The app's package: "com." and the lower-cased name of the host's entry assembly.
		/// </summary>
		public virtual string PackageName
		{
			get
			{
				Assembly entry = Assembly.GetEntryAssembly();
				string name = entry == null ? "app" : entry.GetName().Name;
				return "com." + name.ToLowerInvariant().Replace(' ', '_').Replace('-', '_');
			}
		}

		/// <summary>
		/// The process-wide manager for name, made on first use; null for unknown names.
		/// </summary>
		public virtual Java.Lang.Object GetSystemService(string name)
		{
			lock (systemServices)
			{
				Java.Lang.Object service;
				if (!systemServices.TryGetValue(name, out service))
				{
					service = CreateSystemService(name);
					if (service != null)
					{
						systemServices[name] = service;
					}
				}
				return service;
			}
		}

		static Java.Lang.Object CreateSystemService(string name)
		{
			switch (name)
			{
				case AudioService: return new Android.Media.AudioManager();
				case UiModeService: return new Android.App.UiModeManager();
				case PowerService: return new PowerManager();
				case SensorService: return new Android.Hardware.SensorManager();
				case InputMethodService: return new Android.Views.InputMethods.InputMethodManager();
				case VibratorService: return new Vibrator();
				case NotificationService: return new Android.App.NotificationManager();
				case WindowService: return (Java.Lang.Object)new Android.Views.Window(null).WindowManager;
				default: return null;
			}
		}

		/// <summary>
		/// Every intent given to StartActivity or StartActivityForResult, oldest first.
		/// </summary>
		public IList<Intent> StartedIntents
		{
			get
			{
				lock (startedIntents)
				{
					return startedIntents.ToArray();
				}
			}
		}

		/// <summary>
		/// Request code of the last start: -1 for StartActivity.
		/// </summary>
		public int LastRequestCode { get; private set; } = -1;

		internal void RecordStart(Intent intent, int requestCode)
		{
			if (intent == null)
			{
				throw new Java.Lang.IllegalArgumentException("intent is null");
			}
			lock (startedIntents)
			{
				startedIntents.Add(intent);
			}
			LastRequestCode = requestCode;
		}

		public virtual void StartActivity(Intent intent)
		{
			RecordStart(intent, -1);
		}

		public void StartActivity(Type type)
		{
			StartActivity(new Intent(this, type));
		}

		/// <summary>
		/// Starts the service the intent names (its class), making it on the first start.
		/// </summary>
		public virtual ComponentName StartService(Intent service)
		{
			Type type = service.Component.Type;
			Android.App.Service running;
			bool isNew = false;
			int startId;
			lock (runningServices)
			{
				if (!runningServices.TryGetValue(type, out running))
				{
					running = (Android.App.Service)Activator.CreateInstance(type);
					runningServices[type] = running;
					isNew = true;
				}
				startId = ++lastStartId;
			}
			if (isNew)
			{
				running.OnCreate();
			}
			running.OnStart(service, startId);
			return service.Component;
		}

		/// <summary>
		/// Host side: the running service of that class, null when none was started.
		/// </summary>
		public static Android.App.Service GetRunningService(Type type)
		{
			lock (runningServices)
			{
				Android.App.Service running;
				return runningServices.TryGetValue(type, out running) ? running : null;
			}
		}
	}

	public class ContextWrapper : Context
	{
		public ContextWrapper() { }
		public ContextWrapper(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
	}

	/// <summary>
	/// Access to content providers; here it holds the secure settings (Settings.Secure).
	/// </summary>
	public class ContentResolver : Java.Lang.Object
	{
		internal readonly Dictionary<string, string> SecureSettings = new Dictionary<string, string>();
	}

	public class ComponentName : Java.Lang.Object
	{
		public ComponentName(Context packageContext, Type type)
		{
			PackageName = packageContext == null ? null : packageContext.PackageName;
			Type = type;
			ClassName = type.FullName;
		}

		public string PackageName { get; private set; }
		public string ClassName { get; private set; }

		/// <summary>
		/// The managed class to start.
		/// </summary>
		public Type Type { get; private set; }
	}

	[Flags]
	public enum ActivityFlags
	{
		TaskOnHome = 16384,
		ClearTask = 32768,
		NoAnimation = 65536,
		ReorderToFront = 131072,
		NoUserAction = 262144,
		ClearWhenTaskReset = 524288,
		LaunchedFromHistory = 1048576,
		ResetTaskIfNeeded = 2097152,
		BroughtToFront = 4194304,
		ExcludeFromRecents = 8388608,
		PreviousIsTop = 16777216,
		ForwardResult = 33554432,
		ClearTop = 67108864,
		MultipleTask = 134217728,
		NewTask = 268435456,
		SingleTop = 536870912,
		NoHistory = 1073741824,
	}

	/// <summary>
	/// A request to start something: action, data, categories, flags, component and extras.
	/// </summary>
	public class Intent : Java.Lang.Object
	{
		public const string ActionMain = "android.intent.action.MAIN";
		public const string ActionView = "android.intent.action.VIEW";
		public const string ActionSend = "android.intent.action.SEND";
		public const string CategoryLauncher = "android.intent.category.LAUNCHER";
		public const string CategoryLeanbackLauncher = "android.intent.category.LEANBACK_LAUNCHER";
		public const string CategoryDefault = "android.intent.category.DEFAULT";

		readonly List<string> categories = new List<string>();
		Bundle extras;

		public Intent() { }

		public Intent(string action)
		{
			Action = action;
		}

		public Intent(string action, Android.Net.Uri uri)
		{
			Action = action;
			Data = uri;
		}

		public Intent(Context packageContext, Type type)
		{
			Component = new ComponentName(packageContext, type);
		}

		public string Action { get; set; }
		public Android.Net.Uri Data { get; set; }
		public string Type { get; set; }
		public ActivityFlags Flags { get; set; }
		public ComponentName Component { get; set; }

		/// <summary>
		/// The categories added, or null when there are none (as Android gives).
		/// </summary>
		public ICollection<string> Categories
		{
			get { return categories.Count == 0 ? null : categories.ToArray(); }
		}

		public Bundle Extras
		{
			get { return extras; }
		}

		public Intent SetAction(string action) { Action = action; return this; }
		public Intent SetData(Android.Net.Uri data) { Data = data; return this; }
		public Intent SetType(string type) { Type = type; return this; }
		public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
		public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }

		public Intent AddCategory(string category)
		{
			if (!categories.Contains(category))
			{
				categories.Add(category);
			}
			return this;
		}

		public bool HasCategory(string category)
		{
			return categories.Contains(category);
		}

		Bundle ExtrasToFill
		{
			get { return extras ?? (extras = new Bundle()); }
		}

		public Intent PutExtra(string name, string value) { ExtrasToFill.PutString(name, value); return this; }
		public Intent PutExtra(string name, int value) { ExtrasToFill.PutInt(name, value); return this; }
		public Intent PutExtra(string name, long value) { ExtrasToFill.PutLong(name, value); return this; }
		public Intent PutExtra(string name, bool value) { ExtrasToFill.PutBoolean(name, value); return this; }
		public Intent PutExtra(string name, IParcelable[] value) { ExtrasToFill.PutParcelableArray(name, value); return this; }

		public bool HasExtra(string name) { return extras != null && extras.ContainsKey(name); }
		public string GetStringExtra(string name) { return extras == null ? null : extras.GetString(name); }
		public int GetIntExtra(string name, int defaultValue) { return extras == null ? defaultValue : extras.GetInt(name, defaultValue); }
		public long GetLongExtra(string name, long defaultValue) { return extras == null ? defaultValue : extras.GetLong(name, defaultValue); }
		public bool GetBooleanExtra(string name, bool defaultValue) { return extras == null ? defaultValue : extras.GetBoolean(name, defaultValue); }
		public IParcelable[] GetParcelableArrayExtra(string name) { return extras == null ? null : extras.GetParcelableArray(name); }

		public override string ToString()
		{
			return "Intent { act=" + Action + (Data != null ? " dat=" + Data : "") +
				(Component != null ? " cmp=" + Component.ClassName : "") + " }";
		}
	}

	public class IntentFilter : Java.Lang.Object
	{
		readonly List<string> actions = new List<string>();
		readonly List<string> dataTypes = new List<string>();

		public IntentFilter() { }

		public IntentFilter(string action)
		{
			actions.Add(action);
		}

		public void AddAction(string action)
		{
			actions.Add(action);
		}

		public void AddDataType(string type)
		{
			if (type == null || type.IndexOf('/') <= 0)
			{
				throw new MalformedMimeTypeException(type);
			}
			dataTypes.Add(type);
		}

		public bool HasAction(string action) { return actions.Contains(action); }
		public bool HasDataType(string type) { return dataTypes.Contains(type); }

		public class MalformedMimeTypeException : Android.Util.AndroidRuntimeException
		{
			public MalformedMimeTypeException(string type) : base("Malformed MIME type: " + type) { }
		}
	}

	public abstract class BroadcastReceiver : Java.Lang.Object
	{
		public abstract void OnReceive(Context context, Intent intent);
	}

	public interface IDialogInterface : IJavaObject
	{
		void Cancel();
		void Dismiss();
	}

	public interface IDialogInterfaceOnClickListener : IJavaObject
	{
		void OnClick(IDialogInterface dialog, int which);
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public sealed class BroadcastReceiverAttribute : Attribute
	{
		public bool Enabled { get; set; }
		public bool Exported { get; set; }
		public string Name { get; set; }
		public string Label { get; set; }
	}
}

namespace Android.Content.PM
{
	[Flags]
	public enum ConfigChanges
	{
		Mcc = 1,
		Mnc = 2,
		Locale = 4,
		Touchscreen = 8,
		Keyboard = 16,
		KeyboardHidden = 32,
		Navigation = 64,
		Orientation = 128,
		ScreenLayout = 256,
		UiMode = 512,
		ScreenSize = 1024,
		SmallestScreenSize = 2048,
		Density = 4096,
		LayoutDirection = 8192,
		FontScale = 1073741824,
	}

	public enum LaunchMode
	{
		Multiple = 0,
		SingleTop = 1,
		SingleTask = 2,
		SingleInstance = 3,
	}

	public enum ScreenOrientation
	{
		Unspecified = -1,
		Landscape = 0,
		Portrait = 1,
		User = 2,
		Behind = 3,
		Sensor = 4,
		Nosensor = 5,
		SensorLandscape = 6,
		SensorPortrait = 7,
		ReverseLandscape = 8,
		ReversePortrait = 9,
		FullSensor = 10,
		UserLandscape = 11,
		UserPortrait = 12,
		FullUser = 13,
		Locked = 14,
	}

	public class ApplicationInfo : Java.Lang.Object
	{
		public string PackageName { get; set; }
	}
}

namespace Android.Content.Res
{
	[Flags]
	public enum UiMode
	{
		TypeUndefined = 0,
		TypeNormal = 1,
		TypeDesk = 2,
		TypeCar = 3,
		TypeTelevision = 4,
		TypeAppliance = 5,
		TypeWatch = 6,
		TypeVrHeadset = 7,
		TypeMask = 15,
		NightNo = 16,
		NightYes = 32,
		NightMask = 48,
	}

	public enum Access
	{
		Unknown = 0,
		Random = 1,
		Streaming = 2,
		Buffer = 3,
	}

	/// <summary>
	/// The app's packed assets: the files under BaseFolder. Names are relative paths with '/',
	/// matched case-sensitively as in an APK.
	/// </summary>
	public sealed class AssetManager : Java.Lang.Object
	{
		static string baseFolder;

		/// <summary>
		/// Host side: the folder that holds the assets; "assets" in the current directory until
		/// the host sets one (null goes back to that).
		/// </summary>
		public static string BaseFolder
		{
			get { return baseFolder ?? Path.Combine(Directory.GetCurrentDirectory(), "assets"); }
			set { baseFolder = value; }
		}

		internal AssetManager() { }

		internal static string FullPath(string fileName)
		{
			if (fileName == null)
			{
				throw new Java.Lang.IllegalArgumentException("fileName is null");
			}
			return Path.Combine(BaseFolder, fileName.TrimStart('/').Replace('/', Path.DirectorySeparatorChar));
		}

		static string ExistingFile(string fileName)
		{
			string path = FullPath(fileName);
			if (!File.Exists(path))
			{
				throw new Java.IO.FileNotFoundException(fileName);
			}
			return path;
		}

		public Stream Open(string fileName)
		{
			return File.OpenRead(ExistingFile(fileName));
		}

		public Stream Open(string fileName, Access accessMode)
		{
			return Open(fileName);
		}

		/// <summary>
		/// Names (not paths) of the files and folders in the asset folder path, sorted; empty
		/// when there is no such folder.
		/// </summary>
		public string[] List(string path)
		{
			string folder = FullPath(path ?? "");
			if (!Directory.Exists(folder))
			{
				return new string[0];
			}
			List<string> names = new List<string>();
			foreach (string entry in Directory.GetFileSystemEntries(folder))
			{
				names.Add(Path.GetFileName(entry));
			}
			names.Sort(StringComparer.Ordinal);
			return names.ToArray();
		}

		public AssetFileDescriptor OpenFd(string fileName)
		{
			string path = ExistingFile(fileName);
			return new AssetFileDescriptor(new ParcelFileDescriptor(path), 0, new FileInfo(path).Length);
		}

		public void Close()
		{
		}
	}

	/// <summary>
	/// A part (offset, length) of an open file.
	/// </summary>
	public class AssetFileDescriptor : Java.Lang.Object
	{
		public const long UnknownLength = -1;

		public AssetFileDescriptor(ParcelFileDescriptor fd, long startOffset, long length)
		{
			ParcelFileDescriptor = fd;
			StartOffset = startOffset;
			DeclaredLength = length;
		}

		public ParcelFileDescriptor ParcelFileDescriptor { get; private set; }
		public long StartOffset { get; private set; }
		public long DeclaredLength { get; private set; }

		public Java.IO.FileDescriptor FileDescriptor
		{
			get { return ParcelFileDescriptor.FileDescriptor; }
		}

		/// <summary>
		/// The declared length, or the rest of the file when it is UnknownLength.
		/// </summary>
		public long Length
		{
			get
			{
				if (DeclaredLength >= 0)
				{
					return DeclaredLength;
				}
				long size = ParcelFileDescriptor.StatSize;
				return size < 0 ? UnknownLength : size - StartOffset;
			}
		}

		/// <summary>
		/// The bytes of this part of the file.
		/// </summary>
		public Stream CreateInputStream()
		{
			string path = FileDescriptor.Path;
			if (!FileDescriptor.Valid())
			{
				throw new Java.IO.IOException("file descriptor is not valid");
			}
			byte[] bytes = new byte[Length];
			using (FileStream file = File.OpenRead(path))
			{
				file.Seek(StartOffset, SeekOrigin.Begin);
				int read = 0;
				while (read < bytes.Length)
				{
					int count = file.Read(bytes, read, bytes.Length - read);
					if (count <= 0)
					{
						break;
					}
					read += count;
				}
				if (read < bytes.Length)
				{
					Array.Resize(ref bytes, read);
				}
			}
			return new MemoryStream(bytes, false);
		}

		public void Close()
		{
			ParcelFileDescriptor.Close();
		}
	}

	public class Resources : Java.Lang.Object
	{
		const string AndroidNamespace = "http://schemas.android.com/apk/res/android";

		/// <summary>
		/// Host side: the folder that holds the resources.
		/// </summary>
		public static string BaseFolder { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

		internal Resources() { }

		/// <summary>
		/// The text of the string resource with that id, from values/strings.xml.
		/// </summary>
		public string GetString(int id)
		{
			string name = ResourceName(id, "String");
			foreach (XElement text in XDocument.Load(Path.Combine(BaseFolder, "values", "strings.xml")).Root.Elements("string"))
			{
				if ((string)text.Attribute("name") == name)
				{
					return text.Value;
				}
			}
			throw new NotFoundException("String resource ID #0x" + id.ToString("x"));
		}

		/// <summary>
		/// The views of the layout resource with that id, from layout/NAME.xml.
		/// </summary>
		internal Android.Views.View Inflate(Context context, int layoutId)
		{
			string file = Path.Combine(BaseFolder, "layout", ResourceName(layoutId, "Layout") + ".xml");
			return Inflate(context, XDocument.Load(file).Root);
		}

		Android.Views.View Inflate(Context context, XElement element)
		{
			ConstructorInfo constructor = ViewType(element.Name.LocalName, context.GetType().Assembly).GetConstructor(
				new[] { typeof(Context), typeof(Android.Util.IAttributeSet) });
			Android.Views.View view = (Android.Views.View)constructor.Invoke(new object[] { context, null });
			string id = (string)element.Attribute(XName.Get("id", AndroidNamespace));
			if (id != null)
			{
				view.Id = ResourceId("Id", id.Substring(id.IndexOf('/') + 1));
			}
			string text = (string)element.Attribute(XName.Get("text", AndroidNamespace));
			Android.Widget.TextView textView = view as Android.Widget.TextView;
			if (text != null && textView != null)
			{
				textView.Text = text.StartsWith("@string/") ? GetString(ResourceId("String", text.Substring(8))) : text;
			}
			foreach (XElement child in element.Elements())
			{
				((Android.Views.ViewGroup)view).AddView(Inflate(context, child));
			}
			return view;
		}

		/// <summary>
		/// The view class of a layout element: the class of the app (the context's assembly)
		/// registered with that Java name, else the stand-in of android.widget or android.view.
		/// </summary>
		static Type ViewType(string name, Assembly app)
		{
			string[] javaNames = name.Contains(".") ? new[] { name } :
				new[] { "android.widget." + name, "android.view." + name };
			foreach (string javaName in javaNames)
			{
				foreach (Type type in app.GetTypes())
				{
					RegisterAttribute register = type.GetCustomAttribute<RegisterAttribute>(false);
					if (register != null && register.Name == javaName.Replace('.', '/'))
					{
						return type;
					}
				}
				string[] parts = javaName.Split('.');
				for (int i = 0; i < parts.Length - 1; i++)
				{
					parts[i] = char.ToUpperInvariant(parts[i][0]) + parts[i].Substring(1);
				}
				Type standIn = typeof(Resources).Assembly.GetType(string.Join(".", parts));
				if (standIn != null)
				{
					return standIn;
				}
			}
			throw new Android.Views.InflateException("Error inflating class " + name);
		}

		static Assembly DesignerAssembly()
		{
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (assembly.GetCustomAttribute<ResourceDesignerAttribute>() != null)
				{
					return assembly;
				}
			}
			throw new NotFoundException("No assembly has a Resource class");
		}

		/// <summary>
		/// The nested class of the app's Resource class for a resource type, e.g. "String".
		/// </summary>
		static Type ResourceClass(string typeName)
		{
			Assembly assembly = DesignerAssembly();
			Type resource = assembly.GetType(assembly.GetCustomAttribute<ResourceDesignerAttribute>().FullName);
			return resource.GetNestedType(typeName);
		}

		static string ResourceName(int id, string typeName)
		{
			foreach (FieldInfo field in ResourceClass(typeName).GetFields())
			{
				if (field.IsLiteral && (int)field.GetRawConstantValue() == id)
				{
					return field.Name;
				}
			}
			throw new NotFoundException(typeName + " resource ID #0x" + id.ToString("x"));
		}

		static int ResourceId(string typeName, string name)
		{
			FieldInfo field = ResourceClass(typeName).GetField(name);
			if (field == null)
			{
				throw new NotFoundException("No " + typeName + " resource named " + name);
			}
			return (int)field.GetRawConstantValue();
		}

		public class NotFoundException : Android.Util.AndroidRuntimeException
		{
			public NotFoundException(string message) : base(message) { }
		}

		public Android.Util.DisplayMetrics DisplayMetrics
		{
			get
			{
				Android.Util.DisplayMetrics metrics = new Android.Util.DisplayMetrics();
				new Android.Views.Display().GetMetrics(metrics);
				return metrics;
			}
		}
	}
}
