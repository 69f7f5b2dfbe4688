using System;
using Delta.Utilities.Datatypes;

namespace BralaVan.Dynamic.Impl
{
	/// <summary>
	/// The window the engine renders into, as each platform provides it.
	/// </summary>
	public interface IWindow
	{
		/// <summary>
		/// Raised when the viewport size changed.
		/// </summary>
		event RunDelegate ResizeEvent;

		IntPtr Handle { get; }
		string Title { get; set; }
		string Icon { set; }
		bool IsCursorVisible { get; }
		Point Location { get; }
		IntPtr ViewportHandle { get; }
		Point ViewportOffset { get; }
		int ViewportPixelWidth { get; }
		int ViewportPixelHeight { get; }
		bool IsFocused { get; }
		Color BackgroundColor { get; set; }

		void Resize(int newWidth, int newHeight);
		void HandlePlatformEvents();
		void Close();
		void ShowCursor();
		void HideCursor();
		bool ShowErrorDialog(string message);
		void ShowWarningDialog(string message);
		void OpenWebsite(string url);
	}
}
