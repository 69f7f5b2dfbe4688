// Stand-in for Android.Views of Mono.Android: the view tree (View, ViewGroup, SurfaceView with its
// ISurfaceHolder), the activity Window, the display and the input events.
//
// Host side (what Android itself would do):
// - Display size and density come from Display.HostWidth/HostHeight/HostXdpi/HostYdpi
//   (800x480 at 240 dpi unless the host sets others).
// - The host creates a SurfaceView's surface with SurfaceView.CreateSurface() and ends it with
//   DestroySurface(): the holder's callbacks get SurfaceCreated + SurfaceChanged, resp.
//   SurfaceDestroyed. The surface is also destroyed when its view is taken out of a window (as
//   Android does on detach). The surface's size is the holder's fixed size (SetFixedSize), or the
//   display size when none is set: read it from ISurfaceHolder.SurfaceFrame.
// - View.DispatchSystemUiVisibilityChanged(v) is the system changing the bars: it sets the
//   view's visibility flags and calls the listener.
// - Input devices: InputDevice keeps a table of devices (virtual keyboard -1, touchscreen 1);
//   the host may add more with InputDevice.AddDevice. Events are made with the KeyEvent
//   constructors and MotionEvent.Obtain.
using System;
using System.Collections.Generic;
using System.Globalization;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
	#region Enums
	public enum ViewStates
	{
		Visible = 0,
		Invisible = 4,
		Gone = 8,
	}

	[Flags]
	public enum StatusBarVisibility
	{
		Visible = 0,
		Hidden = 1,
	}

	[Flags]
	public enum SystemUiFlags
	{
		Visible = 0,
		LowProfile = 1,
		HideNavigation = 2,
		Fullscreen = 4,
		LayoutStable = 256,
		LayoutHideNavigation = 512,
		LayoutFullscreen = 1024,
		Immersive = 2048,
		ImmersiveSticky = 4096,
	}

	[Flags]
	public enum GravityFlags
	{
		NoGravity = 0,
		CenterHorizontal = 1,
		Left = 3,
		Right = 5,
		HorizontalGravityMask = 7,
		FillHorizontal = 7,
		ClipHorizontal = 8,
		CenterVertical = 16,
		Center = 17,
		Top = 48,
		Bottom = 80,
		VerticalGravityMask = 112,
		FillVertical = 112,
		Fill = 119,
		ClipVertical = 128,
		RelativeLayoutDirection = 8388608,
		Start = 8388611,
		End = 8388613,
		RelativeHorizontalGravityMask = 8388615,
	}

	public enum WindowFeatures
	{
		OptionsPanel = 0,
		NoTitle = 1,
		Progress = 2,
		LeftIcon = 3,
		RightIcon = 4,
		IndeterminateProgress = 5,
		ContextMenu = 6,
		CustomTitle = 7,
		ActionBar = 8,
		ActionBarOverlay = 9,
		ActionModeOverlay = 10,
	}

	[Flags]
	public enum WindowManagerFlags
	{
		AllowLockWhileScreenOn = 1,
		DimBehind = 2,
		NotFocusable = 8,
		NotTouchable = 16,
		NotTouchModal = 32,
		KeepScreenOn = 128,
		LayoutInScreen = 256,
		LayoutNoLimits = 512,
		Fullscreen = 1024,
		ForceNotFullscreen = 2048,
		Secure = 8192,
		TranslucentStatus = 67108864,
		TranslucentNavigation = 134217728,
	}

	public enum SurfaceType
	{
		Normal = 0,
		Hardware = 1,
		Gpu = 2,
		PushBuffers = 3,
	}

	public enum Axis
	{
		X = 0,
		Y = 1,
		Pressure = 2,
		Size = 3,
		TouchMajor = 4,
		TouchMinor = 5,
		ToolMajor = 6,
		ToolMinor = 7,
		Orientation = 8,
		Vscroll = 9,
		Hscroll = 10,
		Z = 11,
		Rx = 12,
		Ry = 13,
		Rz = 14,
		HatX = 15,
		HatY = 16,
		Ltrigger = 17,
		Rtrigger = 18,
		Throttle = 19,
		Rudder = 20,
		Wheel = 21,
		Gas = 22,
		Brake = 23,
		Distance = 24,
		Tilt = 25,
	}

	[Flags]
	public enum InputSourceType
	{
		Unknown = 0,
		ClassButton = 1,
		ClassPointer = 2,
		ClassTrackball = 4,
		ClassPosition = 8,
		ClassJoystick = 16,
		Keyboard = 257,
		Dpad = 513,
		Gamepad = 1025,
		Touchscreen = 4098,
		Mouse = 8194,
		Stylus = 16386,
		Trackball = 65540,
		Touchpad = 1048584,
		TouchNavigation = 2097152,
		Joystick = 16777232,
	}

	public enum InputKeyboardType
	{
		None = 0,
		NonAlphabetic = 1,
		Alphabetic = 2,
	}

	public enum KeyEventActions
	{
		Down = 0,
		Up = 1,
		Multiple = 2,
	}

	[Flags]
	public enum KeyEventFlags
	{
		WokeHere = 1,
		SoftKeyboard = 2,
		KeepTouchMode = 4,
		FromSystem = 8,
		EditorAction = 16,
		Canceled = 32,
		VirtualHardKey = 64,
		LongPress = 128,
		CanceledLongPress = 256,
		Tracking = 512,
		Fallback = 1024,
	}

	[Flags]
	public enum MetaKeyStates
	{
		None = 0,
		ShiftOn = 1,
		AltOn = 2,
		SymOn = 4,
		FunctionOn = 8,
		AltLeftOn = 16,
		AltRightOn = 32,
		ShiftLeftOn = 64,
		ShiftRightOn = 128,
		CtrlOn = 4096,
		CtrlLeftOn = 8192,
		CtrlRightOn = 16384,
		MetaOn = 65536,
		CapsLockOn = 1048576,
		NumLockOn = 2097152,
		ScrollLockOn = 4194304,
	}

	public enum MotionEventActions
	{
		Down = 0,
		Up = 1,
		Move = 2,
		Cancel = 3,
		Outside = 4,
		PointerDown = 5,
		PointerUp = 6,
		HoverMove = 7,
		Scroll = 8,
		HoverEnter = 9,
		HoverExit = 10,
		Mask = 255,
		PointerIndexMask = 65280,
	}

	[Flags]
	public enum MotionEventButtonState
	{
		Primary = 1,
		Secondary = 2,
		Tertiary = 4,
		Back = 8,
		Forward = 16,
		StylusPrimary = 32,
		StylusSecondary = 64,
	}

	[Flags]
	public enum Edge
	{
		Top = 1,
		Bottom = 2,
		Left = 4,
		Right = 8,
	}

	[Flags]
	public enum MotionEventFlags
	{
		WindowIsObscured = 1,
	}

	/// <summary>
	/// Android key codes. ButtonMenu is no Android name: it stands for the menu key (82) that
	/// gamepads send.
	/// </summary>
	public enum Keycode
	{
		Unknown = 0,
		SoftLeft = 1,
		SoftRight = 2,
		Home = 3,
		Back = 4,
		Call = 5,
		Endcall = 6,
		Num0 = 7,
		Num1 = 8,
		Num2 = 9,
		Num3 = 10,
		Num4 = 11,
		Num5 = 12,
		Num6 = 13,
		Num7 = 14,
		Num8 = 15,
		Num9 = 16,
		Star = 17,
		Pound = 18,
		DpadUp = 19,
		DpadDown = 20,
		DpadLeft = 21,
		DpadRight = 22,
		DpadCenter = 23,
		VolumeUp = 24,
		VolumeDown = 25,
		Power = 26,
		Camera = 27,
		Clear = 28,
		A = 29,
		B = 30,
		C = 31,
		D = 32,
		E = 33,
		F = 34,
		G = 35,
		H = 36,
		I = 37,
		J = 38,
		K = 39,
		L = 40,
		M = 41,
		N = 42,
		O = 43,
		P = 44,
		Q = 45,
		R = 46,
		S = 47,
		T = 48,
		U = 49,
		V = 50,
		W = 51,
		X = 52,
		Y = 53,
		Z = 54,
		Comma = 55,
		Period = 56,
		AltLeft = 57,
		AltRight = 58,
		ShiftLeft = 59,
		ShiftRight = 60,
		Tab = 61,
		Space = 62,
		Sym = 63,
		Explorer = 64,
		Envelope = 65,
		Enter = 66,
		Del = 67,
		Grave = 68,
		Minus = 69,
		Equals = 70,
		LeftBracket = 71,
		RightBracket = 72,
		Backslash = 73,
		Semicolon = 74,
		Apostrophe = 75,
		Slash = 76,
		At = 77,
		Num = 78,
		Headsethook = 79,
		Focus = 80,
		Plus = 81,
		Menu = 82,
		ButtonMenu = 82,
		Notification = 83,
		Search = 84,
		MediaPlayPause = 85,
		MediaStop = 86,
		MediaNext = 87,
		MediaPrevious = 88,
		MediaRewind = 89,
		MediaFastForward = 90,
		Mute = 91,
		PageUp = 92,
		PageDown = 93,
		PictSymbols = 94,
		SwitchCharset = 95,
		ButtonA = 96,
		ButtonB = 97,
		ButtonC = 98,
		ButtonX = 99,
		ButtonY = 100,
		ButtonZ = 101,
		ButtonL1 = 102,
		ButtonR1 = 103,
		ButtonL2 = 104,
		ButtonR2 = 105,
		ButtonThumbl = 106,
		ButtonThumbr = 107,
		ButtonStart = 108,
		ButtonSelect = 109,
		ButtonMode = 110,
		Escape = 111,
		ForwardDel = 112,
		CtrlLeft = 113,
		CtrlRight = 114,
		CapsLock = 115,
		ScrollLock = 116,
		MetaLeft = 117,
		MetaRight = 118,
		Function = 119,
		Sysrq = 120,
		Break = 121,
		MoveHome = 122,
		MoveEnd = 123,
		Insert = 124,
		Forward = 125,
		MediaPlay = 126,
		MediaPause = 127,
		MediaClose = 128,
		MediaEject = 129,
		MediaRecord = 130,
		F1 = 131,
		F2 = 132,
		F3 = 133,
		F4 = 134,
		F5 = 135,
		F6 = 136,
		F7 = 137,
		F8 = 138,
		F9 = 139,
		F10 = 140,
		F11 = 141,
		F12 = 142,
		NumLock = 143,
		Numpad0 = 144,
		Numpad1 = 145,
		Numpad2 = 146,
		Numpad3 = 147,
		Numpad4 = 148,
		Numpad5 = 149,
		Numpad6 = 150,
		Numpad7 = 151,
		Numpad8 = 152,
		Numpad9 = 153,
		NumpadDivide = 154,
		NumpadMultiply = 155,
		NumpadSubtract = 156,
		NumpadAdd = 157,
		NumpadDot = 158,
		NumpadComma = 159,
		NumpadEnter = 160,
		NumpadEquals = 161,
		NumpadLeftParen = 162,
		NumpadRightParen = 163,
		VolumeMute = 164,
		Info = 165,
		ChannelUp = 166,
		ChannelDown = 167,
		ZoomIn = 168,
		ZoomOut = 169,
		Tv = 170,
		Window = 171,
		Guide = 172,
		Dvr = 173,
		Bookmark = 174,
		Captions = 175,
		Settings = 176,
		AppSwitch = 187,
		ZenkakuHankaku = 211,
		Eisu = 212,
		Muhenkan = 213,
		Henkan = 214,
		KatakanaHiragana = 215,
		Yen = 216,
		Ro = 217,
		Kana = 218,
		Assist = 219,
	}
	#endregion

	/// <summary>
	/// A layout could not be inflated.
	/// </summary>
	public class InflateException : AndroidRuntimeException
	{
		public InflateException(string message) : base(message) { }
	}

	public class ContextThemeWrapper : ContextWrapper
	{
		public ContextThemeWrapper() { }
		public ContextThemeWrapper(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
	}

	public interface IViewParent : IJavaObject
	{
	}

	#region View tree
	/// <summary>
	/// A view keeps the properties set on it. It is attached to a window when it is (under) the
	/// content of an activity.
	/// </summary>
	public class View : Java.Lang.Object
	{
		IOnSystemUiVisibilityChangeListener systemUiVisibilityListener;

		public View(Context context)
		{
			Context = context;
		}

		public View(Context context, IAttributeSet attrs) : this(context) { }
		public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context) { }

		public View(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public Context Context { get; private set; }
		public int Id { get; set; }
		public ViewStates Visibility { get; set; }
		public bool Enabled { get; set; } = true;
		public bool KeepScreenOn { get; set; }
		public int MinimumWidth { get; private set; }
		public int MinimumHeight { get; private set; }
		public ViewGroup.LayoutParams LayoutParameters { get; set; }
		public IViewParent Parent { get; internal set; }

		/// <summary>
		/// The last colour given to SetBackgroundColor (transparent before).
		/// </summary>
		public Color BackgroundColor { get; private set; }

		public virtual void SetBackgroundColor(Color color)
		{
			BackgroundColor = color;
		}

		public void SetMinimumWidth(int minWidth)
		{
			MinimumWidth = minWidth;
		}

		public void SetMinimumHeight(int minHeight)
		{
			MinimumHeight = minHeight;
		}

		/// <summary>
		/// Flags for the system bars while this view is visible (StatusBarVisibility or
		/// SystemUiFlags values).
		/// </summary>
		public StatusBarVisibility SystemUiVisibility { get; set; }

		public void SetOnSystemUiVisibilityChangeListener(IOnSystemUiVisibilityChangeListener l)
		{
			systemUiVisibilityListener = l;
		}

		/// <summary>
		/// Host side: the system changed the bars to visibility; the view's flags become that
		/// value and the listener is told.
		/// </summary>
		public void DispatchSystemUiVisibilityChanged(StatusBarVisibility visibility)
		{
			SystemUiVisibility = visibility;
			if (systemUiVisibilityListener != null)
			{
				systemUiVisibilityListener.OnSystemUiVisibilityChange(visibility);
			}
		}

		/// <summary>
		/// Moves the view to the end of its parent's children, so it is drawn over its siblings.
		/// </summary>
		public void BringToFront()
		{
			ViewGroup parent = Parent as ViewGroup;
			if (parent != null)
			{
				parent.BringChildToFront(this);
			}
		}

		internal Window AttachedWindow
		{
			get
			{
				View view = this;
				while (view != null)
				{
					Window.DecorViewGroup decor = view as Window.DecorViewGroup;
					if (decor != null)
					{
						return decor.Owner;
					}
					view = view.Parent as View;
				}
				return null;
			}
		}

		public bool IsAttachedToWindow
		{
			get { return AttachedWindow != null; }
		}

		/// <summary>
		/// The token of the window the view is attached to, null when it is not attached.
		/// </summary>
		public IBinder WindowToken
		{
			get
			{
				Window window = AttachedWindow;
				return window == null ? null : window.Token;
			}
		}

		/// <summary>
		/// The key dispatcher state of the view's window, null when it is not attached.
		/// </summary>
		public KeyEvent.DispatcherState KeyDispatcherState
		{
			get
			{
				Window window = AttachedWindow;
				return window == null ? null : window.KeyDispatcherState;
			}
		}

		/// <summary>
		/// Called when the view's tree is taken out of a window.
		/// </summary>
		internal virtual void OnDetachedFromWindowInternal()
		{
		}

		public interface IOnSystemUiVisibilityChangeListener : IJavaObject
		{
			void OnSystemUiVisibilityChange(StatusBarVisibility visibility);
		}
	}

	public class ViewGroup : View, IViewParent
	{
		readonly List<View> children = new List<View>();

		public ViewGroup(Context context) : base(context) { }
		public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
		public ViewGroup(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public int ChildCount
		{
			get { return children.Count; }
		}

		public View GetChildAt(int index)
		{
			return index >= 0 && index < children.Count ? children[index] : null;
		}

		public int IndexOfChild(View child)
		{
			return children.IndexOf(child);
		}

		public void AddView(View child)
		{
			AddView(child, -1, child.LayoutParameters ?? new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent));
		}

		public void AddView(View child, int index)
		{
			AddView(child, index, child.LayoutParameters ?? new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent));
		}

		public void AddView(View child, LayoutParams @params)
		{
			AddView(child, -1, @params);
		}

		public void AddView(View child, int width, int height)
		{
			AddView(child, -1, new LayoutParams(width, height));
		}

		/// <summary>
		/// Adds the child at index (-1: at the end). A view can have one parent only.
		/// </summary>
		public virtual void AddView(View child, int index, LayoutParams @params)
		{
			if (child == null)
			{
				throw new Java.Lang.IllegalArgumentException("Cannot add a null child view to a ViewGroup");
			}
			if (child.Parent != null)
			{
				throw new Java.Lang.IllegalStateException("The specified child already has a parent. " +
					"You must call removeView() on the child's parent first.");
			}
			child.LayoutParameters = @params;
			child.Parent = this;
			if (index < 0 || index > children.Count)
			{
				children.Add(child);
			}
			else
			{
				children.Insert(index, child);
			}
		}

		public void RemoveView(View view)
		{
			if (children.Remove(view))
			{
				bool wasAttached = IsAttachedToWindow;
				view.Parent = null;
				if (wasAttached)
				{
					Detach(view);
				}
			}
		}

		public void RemoveAllViews()
		{
			while (children.Count > 0)
			{
				RemoveView(children[children.Count - 1]);
			}
		}

		public void BringChildToFront(View child)
		{
			if (children.Remove(child))
			{
				children.Add(child);
			}
		}

		internal static void Detach(View view)
		{
			view.OnDetachedFromWindowInternal();
			ViewGroup group = view as ViewGroup;
			if (group != null)
			{
				foreach (View child in group.children.ToArray())
				{
					Detach(child);
				}
			}
		}

		public class LayoutParams : Java.Lang.Object
		{
			public const int FillParent = -1;
			public const int MatchParent = -1;
			public const int WrapContent = -2;

			public LayoutParams(int width, int height)
			{
				Width = width;
				Height = height;
			}

			public LayoutParams(LayoutParams source) : this(source.Width, source.Height) { }

			public int Width { get; set; }
			public int Height { get; set; }
		}

		public class MarginLayoutParams : LayoutParams
		{
			public MarginLayoutParams(int width, int height) : base(width, height) { }
			public MarginLayoutParams(LayoutParams source) : base(source) { }

			public int LeftMargin { get; set; }
			public int TopMargin { get; set; }
			public int RightMargin { get; set; }
			public int BottomMargin { get; set; }

			public void SetMargins(int left, int top, int right, int bottom)
			{
				LeftMargin = left;
				TopMargin = top;
				RightMargin = right;
				BottomMargin = bottom;
			}
		}
	}
	#endregion

	#region Surfaces
	/// <summary>
	/// The drawing buffer of a SurfaceView; valid from creation until it is destroyed.
	/// </summary>
	/// <summary>
	/// The screen side of a surface: ShownFrame is what the surface shows since its last buffer
	/// swap, RGBA bytes with the top row first (null before the first swap), for the host to read.
	/// </summary>
	public class Surface : Java.Lang.Object
	{
		public bool IsValid { get; internal set; }
		public byte[] ShownFrame { get; set; }
	}

	public interface ISurfaceHolderCallback : IJavaObject
	{
		void SurfaceChanged(ISurfaceHolder holder, Format format, int width, int height);
		void SurfaceCreated(ISurfaceHolder holder);
		void SurfaceDestroyed(ISurfaceHolder holder);
	}

	public interface ISurfaceHolder : IJavaObject
	{
		Surface Surface { get; }
		Rect SurfaceFrame { get; }
		bool IsCreating { get; }
		void AddCallback(ISurfaceHolderCallback callback);
		void RemoveCallback(ISurfaceHolderCallback callback);
		void SetFixedSize(int width, int height);
		void SetSizeFromLayout();
		void SetFormat(Format format);
		void SetKeepScreenOn(bool screenOn);
		void SetType(SurfaceType type);
	}

	/// <summary>
	/// A view with its own drawing surface, which the host creates (CreateSurface) and destroys
	/// (DestroySurface).
	/// </summary>
	public class SurfaceView : View
	{
		readonly SurfaceHolder holder;

		public SurfaceView(Context context) : base(context)
		{
			holder = new SurfaceHolder(this);
		}

		public SurfaceView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			holder = new SurfaceHolder(this);
		}

		public SurfaceView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
			holder = new SurfaceHolder(this);
		}

		public ISurfaceHolder Holder
		{
			get { return holder; }
		}

		public bool IsSurfaceCreated
		{
			get { return holder.Surface.IsValid; }
		}

		/// <summary>
		/// Host side: the surface comes into being; callbacks get SurfaceCreated, then
		/// SurfaceChanged with the surface's format and size. Nothing happens if it exists.
		/// </summary>
		public void CreateSurface()
		{
			holder.Create();
		}

		/// <summary>
		/// Host side: the surface goes away; callbacks get SurfaceDestroyed. Nothing happens if
		/// there is none.
		/// </summary>
		public void DestroySurface()
		{
			holder.Destroy();
		}

		/// <summary>
		/// Taken out of its window, the view loses its surface; a disposed view is not called
		/// back any more.
		/// </summary>
		internal override void OnDetachedFromWindowInternal()
		{
			if (Handle == IntPtr.Zero)
			{
				holder.Invalidate();
			}
			else
			{
				holder.Destroy();
			}
		}

		sealed class SurfaceHolder : Java.Lang.Object, ISurfaceHolder
		{
			readonly SurfaceView view;
			readonly List<ISurfaceHolderCallback> callbacks = new List<ISurfaceHolderCallback>();
			readonly Surface surface = new Surface();
			int fixedWidth, fixedHeight;
			Format format = Format.Opaque;

			public SurfaceHolder(SurfaceView view)
			{
				this.view = view;
			}

			public Surface Surface
			{
				get { return surface; }
			}

			public bool IsCreating { get; private set; }

			/// <summary>
			/// (0, 0) to the fixed size, or to the display size when no fixed size is set.
			/// </summary>
			public Rect SurfaceFrame
			{
				get
				{
					if (fixedWidth > 0 && fixedHeight > 0)
					{
						return new Rect(0, 0, fixedWidth, fixedHeight);
					}
					return new Rect(0, 0, Display.HostWidth, Display.HostHeight);
				}
			}

			public void AddCallback(ISurfaceHolderCallback callback)
			{
				lock (callbacks)
				{
					if (!callbacks.Contains(callback))
					{
						callbacks.Add(callback);
					}
				}
			}

			public void RemoveCallback(ISurfaceHolderCallback callback)
			{
				lock (callbacks)
				{
					callbacks.Remove(callback);
				}
			}

			ISurfaceHolderCallback[] Callbacks
			{
				get
				{
					lock (callbacks)
					{
						return callbacks.ToArray();
					}
				}
			}

			public void SetFixedSize(int width, int height)
			{
				Rect before = SurfaceFrame;
				fixedWidth = width;
				fixedHeight = height;
				NotifyIfChanged(before);
			}

			public void SetSizeFromLayout()
			{
				Rect before = SurfaceFrame;
				fixedWidth = 0;
				fixedHeight = 0;
				NotifyIfChanged(before);
			}

			public void SetFormat(Format newFormat)
			{
				if (format != newFormat)
				{
					format = newFormat;
					NotifyChanged();
				}
			}

			public void SetKeepScreenOn(bool screenOn)
			{
				view.KeepScreenOn = screenOn;
			}

			public void SetType(SurfaceType type)
			{
			}

			void NotifyIfChanged(Rect before)
			{
				Rect after = SurfaceFrame;
				if (before.Width() != after.Width() || before.Height() != after.Height())
				{
					NotifyChanged();
				}
			}

			void NotifyChanged()
			{
				if (!surface.IsValid)
				{
					return;
				}
				Rect frame = SurfaceFrame;
				foreach (ISurfaceHolderCallback callback in Callbacks)
				{
					callback.SurfaceChanged(this, format, frame.Width(), frame.Height());
				}
			}

			public void Create()
			{
				if (surface.IsValid)
				{
					return;
				}
				surface.IsValid = true;
				IsCreating = true;
				try
				{
					foreach (ISurfaceHolderCallback callback in Callbacks)
					{
						callback.SurfaceCreated(this);
					}
					NotifyChanged();
				}
				finally
				{
					IsCreating = false;
				}
			}

			public void Invalidate()
			{
				surface.IsValid = false;
			}

			public void Destroy()
			{
				if (!surface.IsValid)
				{
					return;
				}
				foreach (ISurfaceHolderCallback callback in Callbacks)
				{
					callback.SurfaceDestroyed(this);
				}
				surface.IsValid = false;
			}
		}
	}
	#endregion

	#region Window and display
	public class WindowManagerLayoutParams : ViewGroup.LayoutParams
	{
		public WindowManagerLayoutParams() : base(MatchParent, MatchParent) { }

		public WindowManagerFlags Flags { get; set; }
	}

	/// <summary>
	/// An activity's window: its flags, features and the decor view that holds the content.
	/// </summary>
	public class Window : Java.Lang.Object
	{
		readonly DecorViewGroup decor;
		readonly List<WindowFeatures> features = new List<WindowFeatures>();
		bool contentSet;

		internal Window(Context context)
		{
			Context = context;
			decor = new DecorViewGroup(context, this);
			Attributes = new WindowManagerLayoutParams();
			WindowManager = new WindowManagerImpl();
			Token = new Binder();
			KeyDispatcherState = new KeyEvent.DispatcherState();
		}

		public Context Context { get; private set; }
		public View DecorView { get { return decor; } }
		public WindowManagerLayoutParams Attributes { get; private set; }
		public IWindowManager WindowManager { get; private set; }
		internal IBinder Token { get; private set; }
		internal KeyEvent.DispatcherState KeyDispatcherState { get; private set; }

		public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask)
		{
			Attributes.Flags = (Attributes.Flags & ~mask) | (flags & mask);
		}

		public void AddFlags(WindowManagerFlags flags)
		{
			SetFlags(flags, flags);
		}

		public void ClearFlags(WindowManagerFlags flags)
		{
			SetFlags(0, flags);
		}

		/// <summary>
		/// Features must be requested before any content is set; afterwards this throws.
		/// </summary>
		public bool RequestFeature(WindowFeatures featureId)
		{
			if (contentSet)
			{
				throw new AndroidRuntimeException("requestFeature() must be called before adding content");
			}
			if (!features.Contains(featureId))
			{
				features.Add(featureId);
			}
			return true;
		}

		public bool HasFeature(WindowFeatures feature)
		{
			return features.Contains(feature);
		}

		/// <summary>
		/// Replaces the content: the old content is taken out of the window (its surfaces end).
		/// </summary>
		public void SetContentView(View view)
		{
			contentSet = true;
			decor.RemoveAllViews();
			decor.AddView(view, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
		}

		public View FindViewById(int id)
		{
			return Find(decor, id);
		}

		static View Find(View view, int id)
		{
			if (view.Id == id)
			{
				return view;
			}
			ViewGroup group = view as ViewGroup;
			if (group != null)
			{
				for (int i = 0; i < group.ChildCount; i++)
				{
					View found = Find(group.GetChildAt(i), id);
					if (found != null)
					{
						return found;
					}
				}
			}
			return null;
		}

		internal sealed class DecorViewGroup : ViewGroup
		{
			public DecorViewGroup(Context context, Window owner) : base(context)
			{
				Owner = owner;
				Id = -1;
			}

			public Window Owner { get; private set; }
		}

		sealed class WindowManagerImpl : Java.Lang.Object, IWindowManager
		{
			readonly Display display = new Display();

			public Display DefaultDisplay
			{
				get { return display; }
			}
		}
	}

	public interface IWindowManager : IJavaObject
	{
		Display DefaultDisplay { get; }
	}

	/// <summary>
	/// The screen. Its size and density are the host's: HostWidth x HostHeight pixels at
	/// HostXdpi/HostYdpi dots per inch.
	/// </summary>
	public class Display : Java.Lang.Object
	{
		public static int HostWidth { get; set; } = 800;
		public static int HostHeight { get; set; } = 480;
		public static float HostXdpi { get; set; } = 240f;
		public static float HostYdpi { get; set; } = 240f;

		public int DisplayId
		{
			get { return 0; }
		}

		[Obsolete("use GetSize")]
		public int Width
		{
			get { return HostWidth; }
		}

		[Obsolete("use GetSize")]
		public int Height
		{
			get { return HostHeight; }
		}

		public void GetSize(Point outSize)
		{
			outSize.Set(HostWidth, HostHeight);
		}

		public void GetRealSize(Point outSize)
		{
			outSize.Set(HostWidth, HostHeight);
		}

		public void GetMetrics(DisplayMetrics outMetrics)
		{
			outMetrics.WidthPixels = HostWidth;
			outMetrics.HeightPixels = HostHeight;
			outMetrics.Xdpi = HostXdpi;
			outMetrics.Ydpi = HostYdpi;
			outMetrics.DensityDpi = (int)Math.Round(HostXdpi);
			outMetrics.Density = HostXdpi / 160f;
			outMetrics.ScaledDensity = outMetrics.Density;
		}

		public void GetRealMetrics(DisplayMetrics outMetrics)
		{
			GetMetrics(outMetrics);
		}
	}
	#endregion

	#region Input
	/// <summary>
	/// An input device. The table starts with the virtual keyboard (-1) and a touchscreen (1).
	/// </summary>
	public sealed class InputDevice : Java.Lang.Object
	{
		public const int VirtualKeyboardId = -1;
		public const int TouchscreenId = 1;

		static readonly SortedDictionary<int, InputDevice> devices = new SortedDictionary<int, InputDevice>();

		static InputDevice()
		{
			AddDevice(new InputDevice(VirtualKeyboardId, "Virtual", InputSourceType.Keyboard, InputKeyboardType.Alphabetic));
			AddDevice(new InputDevice(TouchscreenId, "touchscreen", InputSourceType.Touchscreen, InputKeyboardType.None));
		}

		public InputDevice(int id, string name, InputSourceType sources, InputKeyboardType keyboardType)
		{
			Id = id;
			Name = name;
			Sources = sources;
			KeyboardType = keyboardType;
			Vibrator = new Vibrator();
		}

		public int Id { get; private set; }
		public string Name { get; private set; }
		public InputSourceType Sources { get; private set; }
		public InputKeyboardType KeyboardType { get; private set; }
		public Vibrator Vibrator { get; private set; }

		public static int[] GetDeviceIds()
		{
			lock (devices)
			{
				int[] ids = new int[devices.Count];
				devices.Keys.CopyTo(ids, 0);
				return ids;
			}
		}

		public static InputDevice GetDevice(int id)
		{
			lock (devices)
			{
				InputDevice device;
				return devices.TryGetValue(id, out device) ? device : null;
			}
		}

		/// <summary>
		/// Host side: a device is connected (replaces one with the same id).
		/// </summary>
		public static void AddDevice(InputDevice device)
		{
			lock (devices)
			{
				devices[device.Id] = device;
			}
		}

		/// <summary>
		/// Host side: a device is disconnected.
		/// </summary>
		public static void RemoveDevice(int id)
		{
			lock (devices)
			{
				devices.Remove(id);
			}
		}

		public override string ToString()
		{
			return "Input Device " + Id + ": " + Name;
		}
	}

	public abstract class InputEvent : Java.Lang.Object
	{
		public int DeviceId { get; protected set; }
		public InputSourceType Source { get; set; }
		public abstract long EventTime { get; }

		public InputDevice Device
		{
			get { return InputDevice.GetDevice(DeviceId); }
		}
	}

	/// <summary>
	/// A key press or release. Characters follow a US keyboard layout.
	/// </summary>
	public class KeyEvent : InputEvent
	{
		readonly long downTime;
		readonly long eventTime;

		public KeyEvent(KeyEventActions action, Keycode code)
			: this(SystemClock.UptimeMillis(), SystemClock.UptimeMillis(), action, code, 0, MetaKeyStates.None,
				InputDevice.VirtualKeyboardId, 0, 0, InputSourceType.Keyboard)
		{
		}

		public KeyEvent(long downTime, long eventTime, KeyEventActions action, Keycode code, int repeat)
			: this(downTime, eventTime, action, code, repeat, MetaKeyStates.None, InputDevice.VirtualKeyboardId, 0, 0, InputSourceType.Keyboard)
		{
		}

		public KeyEvent(long downTime, long eventTime, KeyEventActions action, Keycode code, int repeat, MetaKeyStates metaState)
			: this(downTime, eventTime, action, code, repeat, metaState, InputDevice.VirtualKeyboardId, 0, 0, InputSourceType.Keyboard)
		{
		}

		public KeyEvent(long downTime, long eventTime, KeyEventActions action, Keycode code, int repeat,
			MetaKeyStates metaState, int deviceId, int scancode, KeyEventFlags flags, InputSourceType source)
		{
			this.downTime = downTime;
			this.eventTime = eventTime;
			Action = action;
			KeyCode = code;
			RepeatCount = repeat;
			MetaState = metaState;
			DeviceId = deviceId;
			ScanCode = scancode;
			Flags = flags;
			Source = source;
		}

		public KeyEventActions Action { get; private set; }
		public Keycode KeyCode { get; private set; }
		public int RepeatCount { get; private set; }
		public MetaKeyStates MetaState { get; private set; }
		public int ScanCode { get; private set; }
		public KeyEventFlags Flags { get; private set; }
		public long DownTime { get { return downTime; } }
		public override long EventTime { get { return eventTime; } }

		public bool IsLongPress { get { return (Flags & KeyEventFlags.LongPress) != 0; } }
		public bool IsTracking { get { return (Flags & KeyEventFlags.Tracking) != 0; } }
		public bool IsCanceled { get { return (Flags & KeyEventFlags.Canceled) != 0; } }
		public bool IsShiftPressed { get { return (MetaState & MetaKeyStates.ShiftOn) != 0; } }
		public bool IsAltPressed { get { return (MetaState & MetaKeyStates.AltOn) != 0; } }
		public bool IsCtrlPressed { get { return (MetaState & MetaKeyStates.CtrlOn) != 0; } }

		/// <summary>
		/// Asks the dispatcher to track this down event (for a later long press or up).
		/// </summary>
		public void StartTracking()
		{
			Flags |= KeyEventFlags.Tracking;
		}

		// Label, plain and shifted character of the keys that have one.
		static readonly Dictionary<Keycode, string> characters = BuildCharacters();

		static Dictionary<Keycode, string> BuildCharacters()
		{
			Dictionary<Keycode, string> map = new Dictionary<Keycode, string>();
			for (int i = 0; i < 26; i++)
			{
				char upper = (char)('A' + i);
				map[Keycode.A + i] = "" + upper + char.ToLowerInvariant(upper) + upper;
			}
			const string shiftedDigits = ")!@#$%^&*(";
			for (int i = 0; i < 10; i++)
			{
				char digit = (char)('0' + i);
				map[Keycode.Num0 + i] = "" + digit + digit + shiftedDigits[i];
				map[Keycode.Numpad0 + i] = "" + digit + digit + digit;
			}
			map[Keycode.Space] = "   ";
			map[Keycode.Tab] = "\t\t\t";
			map[Keycode.Enter] = "\n\n\n";
			map[Keycode.NumpadEnter] = "\n\n\n";
			map[Keycode.Comma] = ",,<";
			map[Keycode.Period] = "..>";
			map[Keycode.Minus] = "--_";
			map[Keycode.Equals] = "==+";
			map[Keycode.LeftBracket] = "[[{";
			map[Keycode.RightBracket] = "]]}";
			map[Keycode.Backslash] = "\\\\|";
			map[Keycode.Semicolon] = ";;:";
			map[Keycode.Apostrophe] = "''\"";
			map[Keycode.Slash] = "//?";
			map[Keycode.Grave] = "``~";
			map[Keycode.At] = "@@@";
			map[Keycode.Plus] = "+++";
			map[Keycode.Star] = "***";
			map[Keycode.Pound] = "###";
			map[Keycode.NumpadDivide] = "///";
			map[Keycode.NumpadMultiply] = "***";
			map[Keycode.NumpadSubtract] = "---";
			map[Keycode.NumpadAdd] = "+++";
			map[Keycode.NumpadDot] = "...";
			map[Keycode.NumpadComma] = ",,,";
			map[Keycode.NumpadEquals] = "===";
			map[Keycode.NumpadLeftParen] = "(((";
			map[Keycode.NumpadRightParen] = ")))";
			return map;
		}

		/// <summary>
		/// The character printed on the key, or '\0' when it has none.
		/// </summary>
		public char DisplayLabel
		{
			get
			{
				string keys;
				return characters.TryGetValue(KeyCode, out keys) ? keys[0] : '\0';
			}
		}

		public int UnicodeChar
		{
			get { return GetUnicodeChar(MetaState); }
		}

		/// <summary>
		/// The character the key types with these meta keys, 0 when it types none.
		/// </summary>
		public int GetUnicodeChar(MetaKeyStates metaState)
		{
			string keys;
			if (!characters.TryGetValue(KeyCode, out keys))
			{
				return 0;
			}
			bool shift = (metaState & MetaKeyStates.ShiftOn) != 0;
			if (KeyCode >= Keycode.A && KeyCode <= Keycode.Z && (metaState & MetaKeyStates.CapsLockOn) != 0)
			{
				shift = !shift;
			}
			return shift ? keys[2] : keys[1];
		}

		/// <summary>
		/// True when the key's label is a printing character (not a space or control).
		/// </summary>
		public bool IsPrintingKey
		{
			get
			{
				switch (char.GetUnicodeCategory(DisplayLabel))
				{
					case UnicodeCategory.SpaceSeparator:
					case UnicodeCategory.LineSeparator:
					case UnicodeCategory.ParagraphSeparator:
					case UnicodeCategory.Control:
					case UnicodeCategory.Format:
						return false;
					default:
						return true;
				}
			}
		}

		public override string ToString()
		{
			return "KeyEvent { action=" + Action + ", keyCode=" + KeyCode + ", repeatCount=" + RepeatCount +
				", deviceId=" + DeviceId + ", source=" + Source + " }";
		}

		/// <summary>
		/// Which key a window is tracking, for long presses and the matching up event.
		/// </summary>
		public class DispatcherState : Java.Lang.Object
		{
			Keycode? trackedKey;
			Java.Lang.Object trackedTarget;

			public void StartTracking(KeyEvent e, Java.Lang.Object target)
			{
				if (e.Action != KeyEventActions.Down)
				{
					throw new Java.Lang.IllegalArgumentException("Can only start tracking on a down event");
				}
				trackedKey = e.KeyCode;
				trackedTarget = target;
			}

			public bool IsTracking(KeyEvent e)
			{
				return trackedKey == e.KeyCode;
			}

			public Java.Lang.Object TrackedTarget
			{
				get { return trackedTarget; }
			}

			public void PerformedLongPress(KeyEvent e)
			{
			}

			public void HandleUpEvent(KeyEvent e)
			{
				if (trackedKey == e.KeyCode)
				{
					Reset();
				}
			}

			public void Reset()
			{
				trackedKey = null;
				trackedTarget = null;
			}
		}
	}

	/// <summary>
	/// A touch, mouse or joystick event with one or more pointers. Made by the host with Obtain.
	/// </summary>
	public sealed class MotionEvent : InputEvent
	{
		int action;
		long downTime;
		long eventTime;
		int[] pointerIds;
		PointerCoords[] coords;

		MotionEvent() { }

		/// <summary>
		/// One pointer (id 0) at (x, y), from the touchscreen.
		/// </summary>
		public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, MetaKeyStates metaState)
		{
			PointerCoords coords = new PointerCoords();
			coords.X = x;
			coords.Y = y;
			coords.Pressure = 1;
			coords.Size = 1;
			return Obtain(downTime, eventTime, action, 1, new int[] { 0 }, new PointerCoords[] { coords }, metaState,
				1, 1, InputDevice.TouchscreenId, 0, InputSourceType.Touchscreen, 0);
		}

		/// <summary>
		/// Any number of pointers, from any device. For a pointer going down or up, action carries
		/// its index: (int)MotionEventActions.PointerDown | (index &lt;&lt; 8).
		/// </summary>
		public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, int pointerCount,
			int[] pointerIds, PointerCoords[] pointerCoords, MetaKeyStates metaState, float xPrecision, float yPrecision,
			int deviceId, Edge edgeFlags, InputSourceType source, MotionEventFlags flags)
		{
			if (pointerCount < 1 || pointerIds.Length < pointerCount || pointerCoords.Length < pointerCount)
			{
				throw new Java.Lang.IllegalArgumentException("pointerCount must be at least 1 and match the arrays");
			}
			MotionEvent e = new MotionEvent();
			e.action = (int)action;
			e.downTime = downTime;
			e.eventTime = eventTime;
			e.pointerIds = new int[pointerCount];
			e.coords = new PointerCoords[pointerCount];
			for (int i = 0; i < pointerCount; i++)
			{
				e.pointerIds[i] = pointerIds[i];
				e.coords[i] = new PointerCoords(pointerCoords[i]);
			}
			e.MetaState = metaState;
			e.DeviceId = deviceId;
			e.Source = source;
			return e;
		}

		public MotionEventActions Action { get { return (MotionEventActions)action; } }
		public MotionEventActions ActionMasked { get { return (MotionEventActions)(action & 0xff); } }
		public int ActionIndex { get { return (action >> 8) & 0xff; } }
		public MetaKeyStates MetaState { get; private set; }

		/// <summary>
		/// Mouse buttons held; the host sets it on mouse events.
		/// </summary>
		public MotionEventButtonState ButtonState { get; set; }

		public long DownTime { get { return downTime; } }
		public override long EventTime { get { return eventTime; } }
		public int PointerCount { get { return pointerIds.Length; } }

		/// <summary>
		/// Events are not batched here, so there is no history.
		/// </summary>
		public int HistorySize { get { return 0; } }

		public int GetPointerId(int pointerIndex)
		{
			return pointerIds[pointerIndex];
		}

		public int FindPointerIndex(int pointerId)
		{
			return Array.IndexOf(pointerIds, pointerId);
		}

		public float GetX() { return coords[0].X; }
		public float GetY() { return coords[0].Y; }
		public float GetX(int pointerIndex) { return coords[pointerIndex].X; }
		public float GetY(int pointerIndex) { return coords[pointerIndex].Y; }
		public float RawX { get { return coords[0].X; } }
		public float RawY { get { return coords[0].Y; } }

		public float GetAxisValue(Axis axis)
		{
			return coords[0].GetAxisValue(axis);
		}

		public float GetAxisValue(Axis axis, int pointerIndex)
		{
			return coords[pointerIndex].GetAxisValue(axis);
		}

		public void Recycle()
		{
		}

		public override string ToString()
		{
			return "MotionEvent { action=" + ActionMasked + ", actionIndex=" + ActionIndex + ", x[0]=" + GetX() +
				", y[0]=" + GetY() + ", pointerCount=" + PointerCount + ", deviceId=" + DeviceId + ", source=" + Source + " }";
		}

		/// <summary>
		/// Where one pointer is, with any further axis values (sticks, triggers, scroll).
		/// </summary>
		public sealed class PointerCoords : Java.Lang.Object
		{
			readonly Dictionary<Axis, float> axes = new Dictionary<Axis, float>();

			public PointerCoords() { }

			public PointerCoords(PointerCoords other)
			{
				foreach (KeyValuePair<Axis, float> pair in other.axes)
				{
					axes[pair.Key] = pair.Value;
				}
			}

			public float X { get { return GetAxisValue(Axis.X); } set { SetAxisValue(Axis.X, value); } }
			public float Y { get { return GetAxisValue(Axis.Y); } set { SetAxisValue(Axis.Y, value); } }
			public float Pressure { get { return GetAxisValue(Axis.Pressure); } set { SetAxisValue(Axis.Pressure, value); } }
			public float Size { get { return GetAxisValue(Axis.Size); } set { SetAxisValue(Axis.Size, value); } }

			public float GetAxisValue(Axis axis)
			{
				float value;
				return axes.TryGetValue(axis, out value) ? value : 0f;
			}

			public void SetAxisValue(Axis axis, float value)
			{
				axes[axis] = value;
			}
		}
	}
	#endregion
}

namespace Android.Views.InputMethods
{
	[Flags]
	public enum ShowFlags
	{
		Implicit = 1,
		Forced = 2,
	}

	[Flags]
	public enum ShowSoftInputFlags
	{
		None = 0,
		Implicit = 1,
		Forced = 2,
	}

	[Flags]
	public enum HideSoftInputFlags
	{
		None = 0,
		ImplicitOnly = 1,
		NotAlways = 2,
	}

	/// <summary>
	/// The soft keyboard service; it keeps whether the keyboard is shown.
	/// </summary>
	public class InputMethodManager : Java.Lang.Object
	{
		public bool IsSoftInputShown { get; private set; }

		public bool IsActive
		{
			get { return IsSoftInputShown; }
		}

		public void ToggleSoftInput(ShowSoftInputFlags showFlags, HideSoftInputFlags hideFlags)
		{
			IsSoftInputShown = !IsSoftInputShown;
		}

		public void ToggleSoftInput(ShowFlags showFlags, HideSoftInputFlags hideFlags)
		{
			IsSoftInputShown = !IsSoftInputShown;
		}

		public bool ShowSoftInput(View view, ShowFlags flags)
		{
			if (view == null || !view.IsAttachedToWindow)
			{
				return false;
			}
			IsSoftInputShown = true;
			return true;
		}

		public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags)
		{
			if (windowToken == null || !IsSoftInputShown)
			{
				return false;
			}
			IsSoftInputShown = false;
			return true;
		}
	}
}
