/*
 * Decodes a read-only status package into the IMEI, operator name, signal strength (RSSI), bit
 * error rate (BER) and an IPv4 address, and formats them for display. SetPackageDataFromBytes
 * fills the fields from fixed offsets. The address is copied only when the package is 54 bytes
 * long; otherwise the default bytes stay in place. The getters turn the raw RSSI and BER codes
 * into dBm text, percentage ranges and a count from 0 to 4.
 */
using System;
using System.Text;

namespace LORBETIA.Protocol
{
    public class GsmInformationPackage : _PackageBase
    {
        private string _IMEI;
        private string _OperatorName;
        /// <summary>
        /// Raw code 0 to 31 for a known level; any larger value means the level is unknown.
        /// </summary>
        private uint _RSSI;
        /// <summary>
        /// Raw code 0 to 7; any other value is shown as "-".
        /// </summary>
        private uint _BER;
        /// <summary>
        /// Stored with the last octet first; GetGprsIp prints it in reverse order.
        /// </summary>
        private byte[] _GprsIp;

        public string GetOperatorName()
        {
            // Returns null until a package has been parsed, because the constructor never sets
            // this field.
            return this._OperatorName;
        }

        public string GetIMEI()
        {
            return this._IMEI;
        }

        public string GetBER()
        {
            switch (this._BER)
            {
                // Each bound is divided by 100 because the P format multiplies by 100. So code 3
                // gives 0.01 and 0.013, printed in the current culture's percent format.
                case 0: return string.Format("< {0:P}", 0.1M / 100.0M);
                case 1: return string.Format("{0:P} - {1:P}", 0.25M / 100.0M, 0.3M / 100.0M);
                case 2: return string.Format("{0:P} - {1:P}", 0.51M / 100.0M, 0.64M / 100.0M);
                case 3: return string.Format("{0:P} - {1:P}", 1.0M / 100.0M, 1.3M / 100.0M);
                case 4: return string.Format("{0:P} - {1:P}", 1.9M / 100.0M, 2.7M / 100.0M);
                case 5: return string.Format("{0:P} - {1:P}", 3.8M / 100.0M, 5.4M / 100.0M);
                case 6: return string.Format("{0:P} - {1:P}", 7.6M / 100.0M, 11.0M / 100.0M);
                case 7: return string.Format("> {0:P}", 15.0M / 100.0M);
                default: return "-";
            }
        }

        public int GetBERLevel()
        {
            return (int)_BER;
        }

        public string GetRSSI()
        {
            if (this._RSSI == 0)
            {
                return "<= -113 dBm";
            }
            else if (this._RSSI > 0 && this._RSSI < 31)
            {
                // Each step is 2 dBm, so code 10 gives -113 + 20 = -93. The constant -113 and the
                // uint are added as long, so the result stays negative.
                return string.Format("{0} dBm", (-113 + (this._RSSI * 2)));
            }
            else if (this._RSSI == 31)
            {
                return ">= -51 dBm";
            }
            else
            {
                return "-";
            }
        }

        public int GetRSSILevel()
        {
            return (int)_RSSI;
        }

        /// <summary>
        /// Codes 0 to 6 give 0, 7 to 10 give 1, 11 to 14 give 2, 15 to 18 give 3 and 19 to 31 give
        /// 4. Any code above 31 is unknown and gives 0.
        /// </summary>
        public int GetRSSIOnLedCount()
        {
            if (this._RSSI > 6)
            {
                if (this._RSSI > 10)
                {
                    if (this._RSSI > 14)
                    {
                        if (this._RSSI > 18)
                        {
                            if (this._RSSI > 31)
                            {
                                return 0;
                            }
                            else
                            {
                                return 4;
                            }
                        }
                        else
                        {
                            return 3;
                        }
                    }
                    else
                    {
                        return 2;
                    }
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                return 0;
            }
        }

        public string GetGprsIp()
        {
            return string.Format("{0}.{1}.{2}.{3}", this._GprsIp[3], this._GprsIp[2], this._GprsIp[1], this._GprsIp[0]);
        }

        public GsmInformationPackage()

            : base()
        {
            this._IMEI = "";
            
            this._GprsIp = new byte[] { 0x01, 0x01, 0x01, 0x01 };
        }

        /// <summary>
        /// Layout: IMEI at bytes 8 to 23, operator name at 24 to 39, RSSI at 40 to 43, BER at 44 to
        /// 47, and the address at 48 to 51. An array shorter than 48 bytes makes BlockCopy throw.
        /// </summary>
        public override void SetPackageDataFromBytes(byte[] packageBytes)
        {
            if (packageBytes == null)
            {
                throw new ArgumentNullException("Package data is null!");
            }

            byte[] ImeiBytes = new byte[16];

            Buffer.BlockCopy(packageBytes, 8, ImeiBytes, 0, 16);

            this._IMEI = Encoding.ASCII.GetString(ImeiBytes);

            if (this._IMEI.IndexOf("\0") > -1)
            {
                // Removes zero padding from the 16-byte IMEI field.
                this._IMEI = this._IMEI.Split(new string[] { "\0" }, StringSplitOptions.None)[0];
            }

            byte[] OperatorNameBytes = new byte[16];

            Buffer.BlockCopy(packageBytes, 24, OperatorNameBytes, 0, 16);

            this._OperatorName = Encoding.ASCII.GetString(OperatorNameBytes);

            if (this._OperatorName.IndexOf("\0") > -1)
            {
                this._OperatorName = this._OperatorName.Split(new string[] { "\0" }, StringSplitOptions.None)[0];
            }

            byte[] RSSIBytes = new byte[4];

            Buffer.BlockCopy(packageBytes, 40, RSSIBytes, 0, 4);

            // The four bytes are read in the machine's byte order, because BitConverter uses that
            // order.
            this._RSSI = BitConverter.ToUInt32(RSSIBytes, 0);

            byte[] BERBytes = new byte[4];

            Buffer.BlockCopy(packageBytes, 44, BERBytes, 0, 4);

            this._BER = BitConverter.ToUInt32(BERBytes, 0);

            // Only packages of exactly 54 bytes carry the address; any other length keeps the
            // address from the previous parse or the constructor.
            if (packageBytes.Length == 54)
            {
                Buffer.BlockCopy(packageBytes, 48, this._GprsIp, 0, 4);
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
