/*
 * Loads an X.509 certificate from a file, sets LocalPolicy as the process-wide certificate policy,
 * and stores the certificate on the DPUIController singleton, where CurrentCertificate reads it
 * back.
 */
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;

namespace ALVORIA.CrmDataProvider.Certificates
{
    public class CertificateManager
    {

        static public void AddCertificate(String certPath)
        {

            X509Certificate certificate;

            if (File.Exists(certPath))
            {
                try
                {
                    certificate = X509Certificate.CreateFromCertFile(certPath);
                    
                    LocalPolicy policy = new LocalPolicy();

                    // The policy is a static setting on ServicePointManager, so it applies to
                    // every later request in the application domain.
                    ServicePointManager.CertificatePolicy = policy;
                    DPController.DPUIController.Instance.InstalledCertificate = certificate;
                }
                catch (Exception e)
                {
                    throw new Exception(e.Message, e.InnerException);
                }


            }
            else
            {
                // A missing file is rejected before the policy or the stored certificate changes.
                throw new ArgumentException("Unable to find certificate file at " + certPath + ".");
            }




        }

        public static X509Certificate CurrentCertificate
        {
            get
            {
                // Reads the certificate stored on the singleton, such as one set by
                // AddCertificate.
                return DPController.DPUIController.Instance.InstalledCertificate;
            }
        }
    }
}
