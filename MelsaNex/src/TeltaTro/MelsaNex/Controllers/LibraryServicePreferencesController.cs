/*
 * Controller for the library service preferences dialog, built on a LibraryServiceInfo whose prefs
 * hold the service URL, three timeouts and an availability mode. InvokeView takes a snapshot of
 * those prefs, may first probe the service, then shows a new view modally. While the view is open
 * it calls OnOK, OnCancel, TestURL and ShowHelp here, and OnOK and TestURL already write timeouts
 * and the URL into the shared prefs. After the dialog closes, the _bOK flag picks the outcome:
 * copy the view's values into the prefs, or put the snapshot back. ValidatePreferences checks the
 * stored prefs without any view.
 */
using System;
using TeltaTro.MelsaNex.Controls;
using TeltaTro.MelsaNex.Dialogs;
using TeltaTro.MelsaNex.LibraryServices;
using TeltaTro.MelsaNex.Interop;

namespace TeltaTro.MelsaNex.Controllers
{
   public class LibraryServicePreferencesController : ModalDialogController,
                                                   ILibraryServicePreferencesController
   {
      /// <summary>
      /// Replaces the field initializer's LibraryServiceInfo; every member below reads
      /// _libServiceInfo without a null check.
      /// </summary>
      public LibraryServicePreferencesController(LibraryServiceInfo libServiceInfo)
      {
         _libServiceInfo = libServiceInfo;
      }

      public virtual LibraryServicePrefs LibraryServicePreferences
      {
         get { return _libServiceInfo.LibraryServicePrefs; }
      }

      public virtual string LibServiceURL
      {
         get
         {
            // When there are no prefs the getters fall back to an empty URL or a timeout of 0.
            if (LibraryServicePreferences != null)
            {
               return LibraryServicePreferences.LibSvcDefaultURL;
            }
            return "";
         }
      }

      public virtual int CapabilityTimeOut
      {
         get
         {
            if (LibraryServicePreferences != null)
            {
               return LibraryServicePreferences.LibSvcGetCapabilitiesTimeOut;
            }
            return 0;
         }
      }

      public virtual int RequestTimeOut
      {
         get
         {
            if (LibraryServicePreferences != null)
            {
               return LibraryServicePreferences.LibSvcRequestTimeOut;
            }
            return 0;
         }
      }

      public virtual int AuthenticationTimeOut
      {
         get
         {
            if (LibraryServicePreferences != null)
            {
               return LibraryServicePreferences.LibSvcAuthenticationTimeOut;
            }
            return 0;
         }
      }

      public virtual AvailabilityMode LibSvcAvailabilityMode
      {
         get
         {
            // Unlike the getters above, this has no null guard, so it throws when there are no
            // prefs.
            return LibraryServicePreferences.LibSvcAvailabilityMode;
         }
      }

      public winLibraryServicePreferencesView LibraryServicePreferencesView
      {
         get
         {
            // Created on first use; InvokeView replaces it with a fresh view each time it shows
            // the dialog.
            if (_libServicePrefView == null)
               _libServicePrefView = new winLibraryServicePreferencesView(this);
            return _libServicePrefView;
         }
      }

      public virtual unsafe bool OnOK()
      {
         bool result = true;
         string errorMessage = null;

         errorMessage = string.Empty;

         // An empty URL is accepted as it stands: no format check and no probe are made.
         if (this.LibraryServicePreferencesView.ServiceURL == string.Empty)
         {
            _bOK = true;
            return true;
         }

         // ValidateLibURL fills errorMessage. On failure the message is shown and false is
         // returned without setting _bOK.
         result = _libServiceInfo.ValidateLibURL(this.LibraryServicePreferencesView.ServiceURL, ref errorMessage);
         if (result == false)
         {
            TeltaTro.MelsaNex.Interop.InteropUtility.ShowMessage(errorMessage);
            return result;
         }

         // Only when availability was never decided is the user asked. A nonzero answer from
         // xvt_ask2 returns false and leaves _bOK as it was.
         if (this.LibraryServicePreferencesView.LibSvcAvailabilityMode == AvailabilityMode.NotSet)
         {
            if (Module1.xvt_ask2(Module1.strres(5022), Module1.strres(5023), 0, Module1.strres(18426)) != 0)
            {
               return false;
            }

            if (_libServiceInfo.DefLibServiceURL != this.LibraryServicePreferencesView.ServiceURL)
            {
               _libServiceInfo.DefLibServiceURL = this.LibraryServicePreferencesView.ServiceURL;
            }
            // The view's timeouts are stored multiplied by 1000, so 30 in the view becomes 30000
            // in the prefs.
            LibraryServicePreferences.LibSvcAuthenticationTimeOut = this.LibraryServicePreferencesView.AuthenticationTimeout * 1000;
            LibraryServicePreferences.LibSvcGetCapabilitiesTimeOut = this.LibraryServicePreferencesView.GetCapabilitiesTimeout * 1000;
            LibraryServicePreferences.LibSvcRequestTimeOut = this.LibraryServicePreferencesView.RequestTimeout * 1000;

            InteropUtility.ShowWaitCursor();
            // The probe's result goes into the view's mode, which InvokeView later copies into the
            // prefs on OK.
            if (_libServiceInfo.CheckGetCapabilities() == true)
            {
               this.LibraryServicePreferencesView.LibSvcAvailabilityMode = AvailabilityMode.AllGood;
            }
            else
            {
               this.LibraryServicePreferencesView.LibSvcAvailabilityMode = AvailabilityMode.Off;
            }
         }

         // Reached when the mode was already set, or after the probe above, whatever its outcome.
         _bOK = true;
         return result;
      }

      public virtual void OnCancel()
      {
         _bOK = false;
      }

      /// <summary>
      /// Tests the URL and returns true if succeeded.
      /// </summary>		
      public virtual bool TestURL()
      {
         string strDefURL;
         bool bUpdDefURL = false, bRLS = false;
         string errorMessage = null;

         bRLS = false;
         bUpdDefURL = false;

         errorMessage = string.Empty;
         if (_libServiceInfo.ValidateLibURL(this.LibraryServicePreferencesView.ServiceURL, ref errorMessage) == false)
         {
            TeltaTro.MelsaNex.Interop.InteropUtility.ShowMessage(errorMessage);
            return false;
         }

         // Keeps the previous default URL so that it can be put back if the probe fails.
         strDefURL = LibraryServicePreferences.LibSvcDefaultURL;
         if (strDefURL != this.LibraryServicePreferencesView.ServiceURL)
         {
            bUpdDefURL = true;
            _libServiceInfo.DefLibServiceURL = this.LibraryServicePreferencesView.ServiceURL;
         }

         // These writes go straight to the shared prefs. TestURL does not undo them; InvokeView's
         // snapshot restores them if the dialog is cancelled.
         LibraryServicePreferences.LibSvcAuthenticationTimeOut = this.LibraryServicePreferencesView.AuthenticationTimeout * 1000;
         LibraryServicePreferences.LibSvcGetCapabilitiesTimeOut = this.LibraryServicePreferencesView.GetCapabilitiesTimeout * 1000;
         LibraryServicePreferences.LibSvcRequestTimeOut = this.LibraryServicePreferencesView.RequestTimeout * 1000;

         InteropUtility.ShowWaitCursor();

         if (_libServiceInfo.CheckGetCapabilities() == true)
         {
            bRLS = true;
            this.LibraryServicePreferencesView.LibSvcAvailabilityMode = AvailabilityMode.AllGood;
         }
         else
         {
            // The probe's exception, if any, is handed to the view and its message is shown.
            if (_libServiceInfo.Exception != null)
            {
               this.LibraryServicePreferencesView.Exception = _libServiceInfo.Exception;
               InteropUtility.ShowMessage(_libServiceInfo.Exception.Message);
            }
            if (bUpdDefURL)
            {
               LibraryServicePreferences.LibSvcDefaultURL = strDefURL;
            }
            this.LibraryServicePreferencesView.LibSvcAvailabilityMode = AvailabilityMode.Off;
         }

         // True only when the GetCapabilities probe succeeded.
         return bRLS;
      }

      /// <summary>
      /// Checks the preferences kept (the host's Validate): the URL's form, then whether the
      /// service answers there; the availability follows the answer.
      /// </summary>
      public bool ValidatePreferences()
      {
         string errorMessage = string.Empty;
         // Checks the stored URL from the prefs, not the view's text, and writes the availability
         // mode directly into the prefs.
         if (_libServiceInfo.ValidateLibURL(LibServiceURL, ref errorMessage) == false)
         {
            InteropUtility.ShowMessage(errorMessage);
            return false;
         }

         InteropUtility.ShowWaitCursor();
         bool available = _libServiceInfo.CheckGetCapabilities();
         LibraryServicePreferences.LibSvcAvailabilityMode = available ? AvailabilityMode.AllGood : AvailabilityMode.Off;
         return available;
      }

      /// <summary>
      /// Opens the dialog associated help
      /// </summary>
      public virtual void ShowHelp()
      {
         InteropUtility.OpenHelpContext((uint)TeltaTro.MelsaNex.Interop.HelpContext.LibraryServicesPreferences);
      }

      public void InvokeView(IntPtr hParent)
      {
         // Snapshot taken before the view opens, because TestURL and OnOK change the prefs while
         // it is shown.
         int authtimeout = LibraryServicePreferences.LibSvcAuthenticationTimeOut;
         int capabilitytimeout = LibraryServicePreferences.LibSvcGetCapabilitiesTimeOut;
         int requesttimeout = LibraryServicePreferences.LibSvcRequestTimeOut;
         AvailabilityMode avMode = LibraryServicePreferences.LibSvcAvailabilityMode;
         string defURL = _libServiceInfo.DefLibServiceURL;


         // Probes only when the mode was never set and a default URL exists. On success it also
         // raises the library service event before the dialog opens.
         if (avMode == AvailabilityMode.NotSet && defURL != string.Empty)
         {
            InteropUtility.ShowWaitCursor();
            if (_libServiceInfo.CheckGetCapabilities() == true)
            {
               LibraryServicePreferences.LibSvcAvailabilityMode = AvailabilityMode.AllGood;
            }
            else
            {
               LibraryServicePreferences.LibSvcAvailabilityMode = AvailabilityMode.Off;
            }
            avMode = LibraryServicePreferences.LibSvcAvailabilityMode;

            if (LibraryServicePreferences.LibSvcAvailabilityMode == AvailabilityMode.AllGood)
            {
               Module1.RaiseLibraryServiceEvent();
            }
         }

         // A new view each time, so no values carry over from an earlier showing.
         _libServicePrefView = new winLibraryServicePreferencesView(this);
         this.LibraryServicePreferencesView.ShowModalDialog(hParent, true);
         // _bOK holds whatever OnOK or OnCancel last set.
         if (_bOK)
         {
            _libServiceInfo.DefLibServiceURL = this.LibraryServicePreferencesView.ServiceURL;            
            // The view's timeouts are multiplied by 1000 again, the same as in OnOK and TestURL.
            LibraryServicePreferences.LibSvcAuthenticationTimeOut = this.LibraryServicePreferencesView.AuthenticationTimeout * 1000;
            LibraryServicePreferences.LibSvcGetCapabilitiesTimeOut = this.LibraryServicePreferencesView.GetCapabilitiesTimeout * 1000;
            LibraryServicePreferences.LibSvcRequestTimeOut = this.LibraryServicePreferencesView.RequestTimeout * 1000;
            LibraryServicePreferences.LibSvcAvailabilityMode = this.LibraryServicePreferencesView.LibSvcAvailabilityMode;
         }
         else
         {
            // On cancel every value goes back to the snapshot, undoing what TestURL or OnOK wrote.
            LibraryServicePreferences.LibSvcAuthenticationTimeOut = authtimeout;
            LibraryServicePreferences.LibSvcGetCapabilitiesTimeOut = capabilitytimeout;
            LibraryServicePreferences.LibSvcRequestTimeOut = requesttimeout;
            LibraryServicePreferences.LibSvcAvailabilityMode = avMode;
            _libServiceInfo.DefLibServiceURL = defURL;
         }
      }

      /// <summary>
      /// Shared between OnOK, OnCancel and InvokeView: the outcome of the last dialog.
      /// </summary>
      bool _bOK;
      LibraryServiceInfo _libServiceInfo = new LibraryServiceInfo();
      winLibraryServicePreferencesView _libServicePrefView = null;
   }
}
