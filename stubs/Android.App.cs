// Stand-in for Android.App of Mono.Android: Activity, Application, Dialog, UiModeManager, the
// manifest attributes, Service, notifications and PendingIntent.
//
// Host side (what Android itself would do):
// - Lifecycle: the lifecycle methods are virtual and do nothing of their own. The host drives
//   them through PerformCreate(bundle), PerformStart(), PerformResume(), PerformPause(),
//   PerformStop(), PerformRestart(), PerformDestroy(), PerformActivityResult(...) and
//   PerformWindowFocusChanged(hasFocus); each calls the one matching method. PerformResume also
//   gives the window focus (HasWindowFocus, OnWindowFocusChanged(true)) and PerformPause takes it.
// - Input: DispatchTouchEvent, DispatchGenericMotionEvent and DispatchKeyEvent deliver events as
//   Android does (a key down goes to OnKeyDown; a long-press down of a tracked key then also to
//   OnKeyLongPress; a key up to OnKeyUp).
// - UI thread: the thread that made the latest activity is the UI thread
//   (Application.UiThread, the host may set it). RunOnUiThread runs the action at once when called
//   on that thread and otherwise queues it; the host runs the queued actions on its UI thread with
//   Application.RunPendingUiActions().
// - Dialog.ShownDialogs and Toast.ShownToasts (Android.Widget) keep what was shown;
//   NotificationManager.Posted keeps every notification posted.
// - SetContentView(layoutResID) inflates the layout resource (see Android.Content's Resources).
using System;
using System.Collections.Generic;
using System.Threading;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
	public enum Result
	{
		Canceled = 0,
		Ok = -1,
		FirstUser = 1,
	}

	/// <summary>
	/// The application object, and the host's UI-thread queue.
	/// </summary>
	public class Application : ContextWrapper
	{
		static Application context;
		static readonly object contextLock = new object();
		static readonly Queue<Action> pendingUiActions = new Queue<Action>();

		public Application() { }
		public Application(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		/// <summary>
		/// The application context of this process.
		/// </summary>
		public static Context Context
		{
			get
			{
				lock (contextLock)
				{
					return context ?? (context = new Application());
				}
			}
		}

		public ApplicationInfo ApplicationInfo
		{
			get { return new ApplicationInfo { PackageName = PackageName }; }
		}

		public virtual void OnCreate() { }
		public virtual void OnLowMemory() { }
		public virtual void OnTerminate() { }

		/// <summary>
		/// The UI (main) thread: set by each activity's constructor to the thread making it.
		/// </summary>
		public static Thread UiThread { get; set; }

		public static bool IsOnUiThread
		{
			get { return Thread.CurrentThread == UiThread; }
		}

		/// <summary>
		/// Queues an action for the UI thread (always queued, even on the UI thread).
		/// </summary>
		internal static void PostToUiThread(Action action)
		{
			lock (pendingUiActions)
			{
				pendingUiActions.Enqueue(action);
			}
		}

		public static int PendingUiActionCount
		{
			get
			{
				lock (pendingUiActions)
				{
					return pendingUiActions.Count;
				}
			}
		}

		/// <summary>
		/// Host side: runs, on the calling thread, the actions queued before this call, oldest
		/// first, and returns how many ran. Actions they queue wait for the next call.
		/// </summary>
		public static int RunPendingUiActions()
		{
			Action[] actions;
			lock (pendingUiActions)
			{
				actions = pendingUiActions.ToArray();
				pendingUiActions.Clear();
			}
			foreach (Action action in actions)
			{
				action();
			}
			return actions.Length;
		}
	}

	public class Activity : ContextThemeWrapper
	{
		readonly Window window;

		public Activity()
		{
			window = new Window(this);
			Android.App.Application.UiThread = Thread.CurrentThread;
		}

		public Activity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
			window = new Window(this);
			Android.App.Application.UiThread = Thread.CurrentThread;
		}

		public Window Window { get { return window; } }
		public IWindowManager WindowManager { get { return window.WindowManager; } }

		public Application Application
		{
			get { return (Application)Android.App.Application.Context; }
		}

		/// <summary>
		/// The intent that started the activity; the host may set it.
		/// </summary>
		public Intent Intent { get; set; }

		public bool IsFinishing { get; private set; }
		public bool IsDestroyed { get; private set; }

		/// <summary>
		/// Whether the window has input focus; changed by the host through PerformResume,
		/// PerformPause and PerformWindowFocusChanged.
		/// </summary>
		public bool HasWindowFocus { get; private set; }

		public virtual void Finish()
		{
			IsFinishing = true;
		}

		public bool RequestWindowFeature(WindowFeatures featureId)
		{
			return window.RequestFeature(featureId);
		}

		public virtual void SetContentView(View view)
		{
			window.SetContentView(view);
		}

		public virtual void SetContentView(int layoutResID)
		{
			window.SetContentView(Resources.Inflate(this, layoutResID));
		}

		public View FindViewById(int id)
		{
			return window.FindViewById(id);
		}

		public void RunOnUiThread(Action action)
		{
			if (Android.App.Application.IsOnUiThread)
			{
				action();
			}
			else
			{
				Android.App.Application.PostToUiThread(action);
			}
		}

		public virtual void StartActivityForResult(Intent intent, int requestCode)
		{
			RecordStart(intent, requestCode);
		}

		#region Lifecycle (called by Android, i.e. by the host through Perform*)
		protected virtual void OnCreate(Bundle savedInstanceState) { }
		protected virtual void OnStart() { }
		protected virtual void OnRestart() { }
		protected virtual void OnResume() { }
		protected virtual void OnPause() { }
		protected virtual void OnStop() { }
		protected virtual void OnDestroy() { }
		protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
		public virtual void OnLowMemory() { }
		public virtual void OnWindowFocusChanged(bool hasFocus) { }
		public virtual bool OnKeyDown(Keycode keyCode, KeyEvent e) { return false; }
		public virtual bool OnKeyUp(Keycode keyCode, KeyEvent e) { return false; }
		public virtual bool OnKeyLongPress(Keycode keyCode, KeyEvent e) { return false; }
		public virtual bool OnTouchEvent(MotionEvent e) { return false; }
		public virtual bool OnGenericMotionEvent(MotionEvent e) { return false; }

		public void PerformCreate(Bundle savedInstanceState) { OnCreate(savedInstanceState); }
		public void PerformStart() { OnStart(); }
		public void PerformRestart() { OnRestart(); }
		public void PerformStop() { OnStop(); }
		public void PerformActivityResult(int requestCode, Result resultCode, Intent data) { OnActivityResult(requestCode, resultCode, data); }

		public void PerformResume()
		{
			OnResume();
			PerformWindowFocusChanged(true);
		}

		public void PerformPause()
		{
			OnPause();
			PerformWindowFocusChanged(false);
		}

		public void PerformDestroy()
		{
			OnDestroy();
			IsDestroyed = true;
		}

		/// <summary>
		/// The window gains or loses focus; OnWindowFocusChanged is called only on a change.
		/// </summary>
		public void PerformWindowFocusChanged(bool hasFocus)
		{
			if (HasWindowFocus != hasFocus)
			{
				HasWindowFocus = hasFocus;
				OnWindowFocusChanged(hasFocus);
			}
		}
		#endregion

		#region Input dispatch
		public virtual bool DispatchTouchEvent(MotionEvent e)
		{
			return OnTouchEvent(e);
		}

		public virtual bool DispatchGenericMotionEvent(MotionEvent e)
		{
			return OnGenericMotionEvent(e);
		}

		/// <summary>
		/// As KeyEvent.dispatch on Android: a down goes to OnKeyDown (and starts tracking when
		/// handled and the event asked for it); a long-press down of a tracked key also goes to
		/// OnKeyLongPress; an up ends tracking and goes to OnKeyUp.
		/// </summary>
		public virtual bool DispatchKeyEvent(KeyEvent e)
		{
			KeyEvent.DispatcherState state = window.KeyDispatcherState;
			if (e.Action == KeyEventActions.Down)
			{
				bool handled = OnKeyDown(e.KeyCode, e);
				if (handled && e.RepeatCount == 0 && e.IsTracking)
				{
					state.StartTracking(e, this);
				}
				else if (e.IsLongPress && state.IsTracking(e))
				{
					if (OnKeyLongPress(e.KeyCode, e))
					{
						state.PerformedLongPress(e);
						handled = true;
					}
				}
				return handled;
			}
			if (e.Action == KeyEventActions.Up)
			{
				state.HandleUpEvent(e);
				return OnKeyUp(e.KeyCode, e);
			}
			return false;
		}
		#endregion
	}

	/// <summary>
	/// A dialog window; it keeps its title and whether it shows. Every dialog shown is added to
	/// ShownDialogs.
	/// </summary>
	public class Dialog : Java.Lang.Object, IDialogInterface
	{
		static readonly List<Dialog> shownDialogs = new List<Dialog>();

		public Dialog(Context context)
		{
			Context = context;
			Cancelable = true;
		}

		public Dialog(Context context, int themeResId) : this(context) { }

		public static IList<Dialog> ShownDialogs
		{
			get
			{
				lock (shownDialogs)
				{
					return shownDialogs.ToArray();
				}
			}
		}

		public Context Context { get; private set; }
		public string Title { get; private set; }
		public bool Cancelable { get; private set; }
		public bool CanceledOnTouchOutside { get; private set; }
		public bool IsShowing { get; private set; }

		public void SetTitle(string title) { Title = title; }
		public void SetCancelable(bool flag) { Cancelable = flag; }

		public void SetCanceledOnTouchOutside(bool cancel)
		{
			CanceledOnTouchOutside = cancel;
			if (cancel)
			{
				Cancelable = true;
			}
		}

		public virtual void Show()
		{
			if (IsShowing)
			{
				return;
			}
			IsShowing = true;
			lock (shownDialogs)
			{
				shownDialogs.Add(this);
			}
		}

		public void Dismiss() { IsShowing = false; }
		public void Hide() { IsShowing = false; }

		public void Cancel()
		{
			if (Cancelable)
			{
				Dismiss();
			}
		}
	}

	/// <summary>
	/// The UI mode service; a normal (phone) device unless the host sets another mode type.
	/// </summary>
	public class UiModeManager : Java.Lang.Object
	{
		public UiMode CurrentModeType { get; set; } = UiMode.TypeNormal;
	}

	[Flags]
	public enum NotificationFlags
	{
		ShowLights = 1,
		OngoingEvent = 2,
		Insistent = 4,
		OnlyAlertOnce = 8,
		AutoCancel = 16,
		NoClear = 32,
	}

	/// <summary>
	/// A status bar notification: its icon, ticker text, flags and the texts and intent of its
	/// entry.
	/// </summary>
	public class Notification : Java.Lang.Object
	{
		[Obsolete("deprecated in Android")]
		public Notification(int icon, string tickerText)
		{
			Icon = icon;
			TickerText = tickerText;
		}

		public int Icon { get; private set; }
		public string TickerText { get; private set; }
		public NotificationFlags Flags { get; set; }
		public string ContentTitle { get; private set; }
		public string ContentText { get; private set; }
		public PendingIntent ContentIntent { get; private set; }

		[Obsolete("removed in Android 6")]
		public void SetLatestEventInfo(Context context, string contentTitle, string contentText, PendingIntent contentIntent)
		{
			ContentTitle = contentTitle;
			ContentText = contentText;
			ContentIntent = contentIntent;
		}
	}

	/// <summary>
	/// The notification service. Posted keeps every notification posted (each replacing the one
	/// shown with the same id), oldest first, for the host.
	/// </summary>
	public class NotificationManager : Java.Lang.Object
	{
		readonly List<Notification> posted = new List<Notification>();

		public void Notify(int id, Notification notification)
		{
			lock (posted)
			{
				posted.Add(notification);
			}
		}

		public IList<Notification> Posted
		{
			get
			{
				lock (posted)
				{
					return posted.ToArray();
				}
			}
		}
	}

	[Flags]
	public enum PendingIntentFlags
	{
		OneShot = 1073741824,
		NoCreate = 536870912,
		CancelCurrent = 268435456,
		UpdateCurrent = 134217728,
		Immutable = 67108864,
	}

	/// <summary>
	/// An intent handed to the system to start an activity later.
	/// </summary>
	public class PendingIntent : Java.Lang.Object
	{
		PendingIntent(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
		{
			Context = context;
			RequestCode = requestCode;
			Intent = intent;
			Flags = flags;
		}

		public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
		{
			return new PendingIntent(context, requestCode, intent, flags);
		}

		public Context Context { get; private set; }
		public int RequestCode { get; private set; }
		public Intent Intent { get; private set; }
		public PendingIntentFlags Flags { get; private set; }
	}

	public abstract class Service : ContextWrapper
	{
		public abstract IBinder OnBind(Intent intent);
		public virtual void OnCreate() { }
		public virtual void OnDestroy() { }

		[Obsolete("deprecated in Android")]
		public virtual void OnStart(Intent intent, int startId) { }

		public void StopSelf() { }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public sealed class ActivityAttribute : Attribute
	{
		public string Label { get; set; }
		public string Icon { get; set; }
		public string Theme { get; set; }
		public string Name { get; set; }
		public bool MainLauncher { get; set; }
		public bool NoHistory { get; set; }
		public bool Exported { get; set; }
		public ConfigChanges ConfigurationChanges { get; set; }
		public LaunchMode LaunchMode { get; set; }
		public ScreenOrientation ScreenOrientation { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class IntentFilterAttribute : Attribute
	{
		public IntentFilterAttribute(string[] actions)
		{
			Actions = actions;
		}

		public string[] Actions { get; private set; }
		public string[] Categories { get; set; }
		public string DataMimeType { get; set; }
		public string DataScheme { get; set; }
		public string DataHost { get; set; }
		public int Priority { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public sealed class ServiceAttribute : Attribute
	{
		public string Name { get; set; }
		public string Label { get; set; }
		public bool Enabled { get; set; }
		public bool Exported { get; set; }
		public string Process { get; set; }
	}
}
