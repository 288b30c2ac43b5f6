/*
 * Checks a file's Authenticode signature in two steps. First, the signer certificate's subject
 * must name the expected organization. Second, WinVerifyTrust must report the signature as
 * trusted. The subject check runs first and provides the error text, and the trust check runs only
 * if it passes. A separate method checks the product name in the file's version resource.
 */
using Telvonex.OptimizerCommon.Util.Private;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;

namespace Telvonex.OptimizerCommon.Util
{
    [Localizable(false)]
    public class TelvonexFileValidationService : IFileValidationService
    {
        #region Fields
        private readonly Guid wintrustActionGenericVerify2 = new Guid("{00AAC56B-CD44-11d0-8CC2-00C04FC295EE}");
        /// <summary>
        /// The organization field must be followed by a comma or the end of the subject, so a
        /// longer organization name that only starts with the same text does not match.
        /// </summary>
        private readonly  Regex telvonexCertSubjectRegex = new Regex(@"O=Telvonex Communications AB(,|$)");
        #endregion
        #region IFileValidationService implementation
        /// <summary>
        /// The error text comes from the certificate check on a subject mismatch or read failure,
        /// or is the trust message when trust fails. It is empty only on success.
        /// </summary>
        public bool IsValid(string file, out string error)
        {
            if (IsTelvonexCertificate(file, out error))
            {
                if (IsTrustedSigning(file))
                {
                    return true;
                }

                error = "Could not verify trust of file signature";
            }

            return false;
        }
        #endregion

        /// <summary>
        /// Checks only the product-name prefix from the version resource. A null ProductName counts
        /// as not valid.
        /// </summary>
        public bool IsOptimizerSetup(string file, out string error)
        {
            if(FileVersionInfo.GetVersionInfo(file).ProductName?.StartsWith(Definitions.TelvonexProductName) == true)
            {
                error = string.Empty;
                return true;
            }
            error = "Optimizer installer Product Name Not Valid";
            return false;
        }

        #region Private methods
        private bool IsTrustedSigning(string file)
        {
            uint result = 0;
            // The action GUID and the WINTRUST_DATA struct are copied into unmanaged memory,
            // because WinVerifyTrust takes pointers to both; the using blocks free that memory
            // after the call.
            using (var FileInfo = new WinTrust.WINTRUST_FILE_INFO(file, Guid.Empty))
            using (var _WinTrustActionGenericVerifyV2Guid = new WinTrust.UnmanagedPointer(Marshal.AllocHGlobal(Marshal.SizeOf(typeof(Guid))), WinTrust.AllocMethod.HGlobal))
            using (var _WinTrustDataPointer = new WinTrust.UnmanagedPointer(Marshal.AllocHGlobal(Marshal.SizeOf(typeof(WinTrust.WINTRUST_DATA))), WinTrust.AllocMethod.HGlobal))
            {
                var trustData = new WinTrust.WINTRUST_DATA(FileInfo);
                IntPtr ptrToActionId = _WinTrustActionGenericVerifyV2Guid;
                IntPtr ptrToTrustData = _WinTrustDataPointer;
                Marshal.StructureToPtr(wintrustActionGenericVerify2, ptrToActionId, true);
                Marshal.StructureToPtr(trustData, ptrToTrustData, true);

                // Only a result of 0 counts as trusted; any other returned code is treated as
                // failure.
                result = Private.NativeMethods.WinVerifyTrust(IntPtr.Zero, ptrToActionId, ptrToTrustData);
            }
            return result == 0;
        }
        private bool IsTelvonexCertificate(string file, out string error)
        {
            X509Certificate certificate = null;
            try
            {
                // Throws CryptographicException for an unsigned or unreadable file, which becomes
                // the error text; any other exception type reaches the caller.
                certificate = X509Certificate.CreateFromSignedFile(file);

                if (telvonexCertSubjectRegex.IsMatch(certificate.Subject))
                {
                    error = string.Empty;
                    return true;
                }

                error = $"Certificate subject does not match: {certificate.Subject}";
            }
            catch (CryptographicException e)
            {
                error = $"Failed to read file certificate: {e.Message}";
            }
            return false;
        }
        #endregion
    }
}
