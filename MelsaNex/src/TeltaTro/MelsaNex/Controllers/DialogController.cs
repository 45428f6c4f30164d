using System.Windows.Forms;

#pragma warning disable CA1031

namespace TeltaTro.MelsaNex.Controllers
{
	/// <summary>
	/// Invokes controls acting as dialogs.
	/// </summary>
	public class DialogController
	{

		/// <summary>
		/// Constructor for the view.
		/// </summary>
		public DialogController()
		{
		}

		/// <summary>
		/// Invokes the view.
		/// </summary>		
		/// <param name="form">The view instance</param>
		/// <returns>The value for the DialogResult property</returns>
		public DialogResult InvokeForm(Form form)
		{	
            // ShowDialog blocks until the form closes and has no owner here; the caller keeps
            // ownership of the form and must dispose it afterwards.
            return form.ShowDialog();
		}
	}
}
