// Stand-in for Android.Widget of Mono.Android: layouts, TextView, Button, ProgressBar and Toast.
// Widgets keep the properties set on them; nothing is drawn. Every toast shown is kept in
// Toast.ShownToasts for the host.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
	public class FrameLayout : ViewGroup
	{
		public FrameLayout(Context context) : base(context) { }
		public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public class RelativeLayout : ViewGroup
	{
		GravityFlags gravity = GravityFlags.Start | GravityFlags.Top;

		public RelativeLayout(Context context) : base(context) { }
		public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public RelativeLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
		public RelativeLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public GravityFlags Gravity
		{
			get { return gravity; }
			set { SetGravity(value); }
		}

		/// <summary>
		/// As Android: a gravity without a horizontal part gets Start, one without a vertical
		/// part gets Top.
		/// </summary>
		public void SetGravity(GravityFlags gravity)
		{
			this.gravity = LinearLayout.Complete(gravity);
		}

		public new class LayoutParams : MarginLayoutParams
		{
			public LayoutParams(int w, int h) : base(w, h) { }
			public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
		}
	}

	public class LinearLayout : ViewGroup
	{
		GravityFlags gravity = GravityFlags.Start | GravityFlags.Top;

		public LinearLayout(Context context) : base(context) { }
		public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public Orientation Orientation { get; set; }

		public GravityFlags Gravity
		{
			get { return gravity; }
			set { SetGravity(value); }
		}

		internal static GravityFlags Complete(GravityFlags gravity)
		{
			if ((gravity & GravityFlags.RelativeHorizontalGravityMask) == 0)
			{
				gravity |= GravityFlags.Start;
			}
			if ((gravity & GravityFlags.VerticalGravityMask) == 0)
			{
				gravity |= GravityFlags.Top;
			}
			return gravity;
		}

		public void SetGravity(GravityFlags gravity)
		{
			this.gravity = Complete(gravity);
		}

		/// <summary>
		/// Replaces only the horizontal part of the gravity.
		/// </summary>
		public void SetHorizontalGravity(GravityFlags horizontalGravity)
		{
			GravityFlags horizontal = horizontalGravity & GravityFlags.RelativeHorizontalGravityMask;
			SetGravity((gravity & ~GravityFlags.RelativeHorizontalGravityMask) | horizontal);
		}

		/// <summary>
		/// Replaces only the vertical part of the gravity.
		/// </summary>
		public void SetVerticalGravity(GravityFlags verticalGravity)
		{
			GravityFlags vertical = verticalGravity & GravityFlags.VerticalGravityMask;
			SetGravity((gravity & ~GravityFlags.VerticalGravityMask) | vertical);
		}

		public new class LayoutParams : MarginLayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height) { }
			public LayoutParams(int width, int height, float weight) : base(width, height) { Weight = weight; }
			public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }

			public float Weight { get; set; }
		}
	}

	public enum Orientation
	{
		Horizontal = 0,
		Vertical = 1,
	}

	public class TextView : View
	{
		GravityFlags gravity = GravityFlags.Top | GravityFlags.Start;

		public TextView(Context context) : base(context)
		{
			Text = "";
			TextSize = 14f;
		}

		public TextView(Context context, IAttributeSet attrs) : this(context) { }

		public string Text { get; set; }

		/// <summary>
		/// Text size in scaled pixels.
		/// </summary>
		public float TextSize { get; set; }

		public GravityFlags Gravity
		{
			get { return gravity; }
			set { gravity = LinearLayout.Complete(value); }
		}

		public void SetText(string text)
		{
			Text = text ?? "";
		}
	}

	public class Button : TextView
	{
		public Button(Context context) : base(context) { }
		public Button(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public event EventHandler Click;

		/// <summary>
		/// Host side: the user taps the button. Returns whether a handler ran.
		/// </summary>
		public bool PerformClick()
		{
			EventHandler handler = Click;
			if (handler == null || !Enabled)
			{
				return false;
			}
			handler(this, EventArgs.Empty);
			return true;
		}
	}

	public class ProgressBar : View
	{
		int max = 100;
		int progress;

		public ProgressBar(Context context) : base(context) { }
		public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public bool Indeterminate { get; set; }

		/// <summary>
		/// Progress is kept between 0 and Max.
		/// </summary>
		public int Max
		{
			get { return max; }
			set
			{
				max = Math.Max(0, value);
				progress = Math.Min(progress, max);
			}
		}

		public int Progress
		{
			get { return progress; }
			set { progress = Math.Max(0, Math.Min(max, value)); }
		}
	}

	public enum ToastLength
	{
		Short = 0,
		Long = 1,
	}

	/// <summary>
	/// A short message. Shown toasts are kept, oldest first, in ShownToasts.
	/// </summary>
	public class Toast : Java.Lang.Object
	{
		static readonly List<Toast> shownToasts = new List<Toast>();

		Toast(Context context, string text, ToastLength duration)
		{
			Context = context;
			Text = text;
			Duration = duration;
		}

		public static Toast MakeText(Context context, string text, ToastLength duration)
		{
			return new Toast(context, text, duration);
		}

		public static IList<Toast> ShownToasts
		{
			get
			{
				lock (shownToasts)
				{
					return shownToasts.ToArray();
				}
			}
		}

		public Context Context { get; private set; }
		public string Text { get; private set; }
		public ToastLength Duration { get; set; }

		public void SetText(string text)
		{
			Text = text;
		}

		public void Show()
		{
			lock (shownToasts)
			{
				shownToasts.Add(this);
			}
		}
	}
}
