using System.Collections.Generic;

namespace Delta.Utilities.Helpers.Preloading
{
	/// <summary>
	/// What a screen needs loaded before it is shown; user interface elements add the names of
	/// their materials (GetPreloadData), each name once.
	/// </summary>
	public class BasePreloadData
	{
		#region Variables
		private readonly List<string> uiMaterialNames = new List<string>();
		#endregion

		#region Properties
		/// <summary>
		/// The material names in the order they were first added.
		/// </summary>
		public IList<string> UIMaterialNames
		{
			get { return uiMaterialNames.AsReadOnly(); }
		}
		#endregion

		#region Methods
		/// <summary>
		/// Adds a material name; empty names (materials that draw nothing) and names already
		/// added are left out.
		/// </summary>
		public virtual void AddUIMaterial(string materialName)
		{
			if (!string.IsNullOrEmpty(materialName) && !uiMaterialNames.Contains(materialName))
				uiMaterialNames.Add(materialName);
		}
		#endregion
	}
}
