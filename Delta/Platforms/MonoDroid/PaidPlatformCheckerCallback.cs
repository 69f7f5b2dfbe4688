/*
 * Receives the result of a license check and records it on the activity. Allow and DontAllow both
 * store the signed data and signature only when the reason is Licensed. All three callbacks,
 * including ApplicationError, clear LicenseCheckRunning, so any outcome ends the running state.
 */
using System;

using Android.App;

using BralaVan;
using LicenseVerificationLibrary;
using LicenseVerificationLibrary.Policy;

namespace Delta.Platforms.MonoDroid
{
    public class PaidPlatformCheckerCallback : ILicenseCheckerCallback
    {
        ApkExpansionPolicy policy;

        public PaidPlatformCheckerCallback( ApkExpansionPolicy policy )
        {
            this.policy = policy;
        }

        public void Allow( PolicyServerResponse reason, String signedData, string signature )
        {
            if ( reason == PolicyServerResponse.Licensed )
            {
                // store the signed receipt
                MonoDroidActivity.LicenseReceipt = signedData;
                MonoDroidActivity.LicenseSignature = signature;
            }

            MonoDroidActivity.LicenseCheckRunning = false;
        }

        public void ApplicationError( CallbackErrorCode errorCode )
        {
            MonoDroidActivity.LicenseCheckRunning = false;
        }

        /// <summary>
        /// Even on this path, a Licensed reason still stores the receipt and signature.
        /// </summary>
        public void DontAllow( PolicyServerResponse reason, String signedData, string signature )
        {
            if ( reason == PolicyServerResponse.Licensed )
            {
                // store the signed receipt
                MonoDroidActivity.LicenseReceipt = signedData;
                MonoDroidActivity.LicenseSignature = signature;
            }

            MonoDroidActivity.LicenseCheckRunning = false;
        }
    }
}
