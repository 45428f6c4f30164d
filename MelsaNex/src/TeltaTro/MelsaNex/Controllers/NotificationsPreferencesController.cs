/*
 * Shows the notifications preferences dialog modally over a caller-supplied owner window and opens
 * its help topic; the constructor builds one dialog, passing this controller to it, and each show
 * reuses that instance.
 */
using System;
using TeltaTro.MelsaNex.MIDisplayRssFeed.Dialogs;
using TeltaTro.MelsaNex.Interop;

namespace TeltaTro.MelsaNex.Controllers
{
   public class NotificationsPreferencesController : ModalDialogController, INotificationsPreferencesController
   {
      private NotificationsPreferencesDialog _notificationsPreferencesDialog;

      public NotificationsPreferencesController()
      {
         _notificationsPreferencesDialog = new NotificationsPreferencesDialog(this);
      }
      
      public bool ShowNotificationsPreferencesDialog(IntPtr owner)
      {
         bool dialogResult = false;
         // Without a dialog instance this returns false, as does any result other than OK.
         if (null != _notificationsPreferencesDialog)
         {
            // The modal result is a nullable bool, so the next line maps both null and false to
            // false.
            bool? result = _notificationsPreferencesDialog.ShowModalDialog(owner, true);
            dialogResult = result == true ? true : false;
         }
         return dialogResult;
      }

      #region IDialogController Members


      public virtual void ShowHelp()
      {
         InteropUtility.OpenHelpContext((uint)TeltaTro.MelsaNex.Interop.HelpContext.RSSNotificationsPreferences);
      }

      #endregion
   }
}
