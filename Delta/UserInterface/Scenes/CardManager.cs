using Delta.UserInterface.Base;
using Delta.UserInterface.Commands;
using Delta.UserInterface.Controls;
using Delta.Utilities.Datatypes;
using Delta.Utilities.Xml;
using System;

namespace Delta.UserInterface.Scenes
{
	/// <summary>
	/// Delegate for the method that fill the additional cards.
	/// </summary>
	public delegate void FillCardsDelegate();
}
