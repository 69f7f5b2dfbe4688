using System.Linq;
using System.ComponentModel;
using Delta.InputSystem.interfaces;
using Delta.Graphics;
using Delta.UserInterface.Base;
using Delta.UserInterface.Commands;
using Delta.Utilities.Datatypes;
using Delta.Utilities;
using Delta.ContentSystem;

namespace Delta.UserInterface.Controls
{
	/// <summary>
	///     Default panel UI element.
	/// </summary>
	[TypeConverter( typeof( ExpandableObjectConverter ) )]
	[DisplayName( "Panel" )]
	public class Panel : BaseControl
	{
		/// <summary>
		///     Initializes a new instance of the <see cref="Panel" /> class.
		/// </summary>
		public Panel() :
			this( false )
		{
		}

		/// <summary>
		///     Initializes a new instance of the <see cref="Panel" /> class.
		/// </summary>
		/// <param name="constructFromContent"><b>true</b> if it should constructed from content; otherwise, <b>false</b>.</param>
		public Panel( bool constructFromContent ) :
			base( constructFromContent )
		{
			// New panels get a default size of 200 by 100 pixels. A panel loaded from content may
			// set its own size later.
			PixelSize = new Size( 200.0f, 100.0f );
		}
	}
}
