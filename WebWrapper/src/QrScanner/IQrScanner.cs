namespace WebWrapper.QrScanner
{
    /// <summary>
    /// Marks the integration that scans QR codes.
    /// </summary>
    public interface IQrScanner
    {
    }
}
