/*
 * Turns a product-information reply into four strings. SetPackageDataFromBytes checks that the
 * reply is exactly 58 bytes long. It then reads four fixed 12-byte ASCII fields and stores each in
 * a private field that its getter returns. Every getter returns an empty string until a reply has
 * been parsed. The other overrides only throw NotImplementedException.
 */
using System;
using System.Text;

namespace LORBETIA.Protocol
{
    /// <summary>
    /// Represents package data for product information.
    /// </summary>
    public class ProductInformationPackage : _PackageBase
    {
        /// <summary>
        /// Returns company name.
        /// </summary>
        /// <returns></returns>
        public string GetCompanyName()
        {
            return _CompanyName;
        }

        /// <summary>
        /// Returns device name.
        /// </summary>
        /// <returns></returns>
        public string GetDeviceName()
        {
            return _DeviceName;
        }

        /// <summary>
        /// Returns serial number.
        /// </summary>
        /// <returns></returns>
        public string GetSerialNumber()
        {
            return _SerialNumber;
        }

        /// <summary>
        /// Returns order number.
        /// </summary>
        /// <returns></returns>
        public string GetOrderNumber()
        {
            return _OrderNumber;
        }

        /// <summary>
        /// Each of these holds one parsed field with trailing padding removed, and is "" until
        /// SetPackageDataFromBytes succeeds.
        /// </summary>
        private string _CompanyName;
        private string _DeviceName;
        private string _SerialNumber;
        private string _OrderNumber;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public ProductInformationPackage()
            : base()
        {
            _CompanyName = "";
            _DeviceName = "";
            _SerialNumber = "";
            _OrderNumber = "";
        }

        /// <summary>
        /// The packageBytes argument must be exactly 58 bytes long. Null or any other length throws
        /// before any field is touched, so the previous values stay intact.
        /// </summary>
        public override void SetPackageDataFromBytes(byte[] packageBytes)
        {
            if (packageBytes == null)
            {
                throw new ArgumentNullException("Package data is null!");
            }
            else if (packageBytes.Length != 58)
            {
                throw new ArgumentNullException("Package data is corrupted!");
            }

            // The four fields sit back to back at offsets 8, 20, 32 and 44, each 12 bytes long, so
            // together they cover bytes 8 to 55. Bytes 0 to 7 and 56 to 57 are not read here.
            _CompanyName = Encoding.ASCII.GetString(packageBytes, 8, 12);
            // Split and [0] keep only the text before the first NUL. For example, "ABC" followed
            // by nine NULs becomes "ABC", and a field that starts with NUL becomes "".
            if (_CompanyName.IndexOf("\0") > -1)
            { 
                _CompanyName = _CompanyName.Split(new string[] { "\0" }, StringSplitOptions.None)[0];
            }

            _DeviceName = Encoding.ASCII.GetString(packageBytes, 20, 12);
            if (_DeviceName.IndexOf("\0") > -1)
            {
                _DeviceName = _DeviceName.Split(new string[] { "\0" }, StringSplitOptions.None)[0];
            }

            _SerialNumber = Encoding.ASCII.GetString(packageBytes, 32, 12);
            if (_SerialNumber.IndexOf("\0") > -1)
            {
                _SerialNumber = _SerialNumber.Split(new string[] { "\0" }, StringSplitOptions.None)[0];
            }

            _OrderNumber = Encoding.ASCII.GetString(packageBytes, 44, 12);
            if (_OrderNumber.IndexOf("\0") > -1)
            {
                _OrderNumber = _OrderNumber.Split(new string[] { "\0" }, StringSplitOptions.None)[0];
            }
        }

        public override byte[] GetPackageDataBytes()
        {
            throw new NotImplementedException();
        }

        public override bool HasAnyChanges()
        {
            throw new NotImplementedException();
        }

        // WRITE
        public override byte[] GetSerialWriteCommandBytes()
        {
            throw new NotImplementedException();
        }

        public override byte[] GetTcpWriteCommandBytes()
        {
            throw new NotImplementedException();
        }
    }
}
