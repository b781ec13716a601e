using System.Windows.Forms;

namespace SelroLia.Model.Model3D
{
	/// <summary>
	/// Counters that number the titles of new types, and the error box of the add-in calls.
	/// </summary>
	internal static class Globals
	{
		internal static int track_counter = 1;
		internal static int type_counter = 1;

		/// <summary>
		/// type is the MessageBoxIcon value, e.g. 16 (MB_ICONERROR) for MessageBoxIcon.Error.
		/// </summary>
		internal static unsafe void ErrorMessageBox(char* text, uint type)
		{
			MessageBox.Show(new string(text), "Error", MessageBoxButtons.OK, (MessageBoxIcon)type);
		}
	}
}
