/*
 * Single shared holder for the QrScannerIntegration that CustomScanPage reads when a scan
 * completes. The host assigns it, and the private constructor keeps this the only instance.
 */
using System;
using Serilog;
using WebWrapper.Integrations;

namespace WebWrapper.QrScanner
{
    public class QrScannerService
    {
        private static QrScannerService instance = new QrScannerService();

        private QrScannerIntegration integration;

        public static QrScannerService Instance
        {
            get { return instance; }
        }

        private QrScannerService()
        {
        }

        public QrScannerIntegration QrScannerIntegration
        {
            // Null until assigned, so reads before then return null.
            get { return integration; }
            set
            {
                try
                {
                    integration = value;
                }
                catch (Exception e)
                {
                    Log.Logger.Error(e, "QrScannerIntegration setter");
                }
            }
        }
    }
}
