/*
 * Parses a production-information reply into firmware and PCB version strings and a build date and
 * time. The reply must be 62 bytes long and holds four 12-byte ASCII fields. After the raw strings
 * are stored, SetDateTime tries to combine the date and time text into one DateTime. The date and
 * time getters use that DateTime when parsing worked and fall back to the raw text when it did
 * not.
 */
using System;
using System.Text;

namespace LORBETIA.Protocol
{
    public class ProductionInformationPackage : _PackageBase
    {
        /// <summary>
        /// Enum.Parse maps a month abbreviation to its number by name, for example "Mar" to 3. The
        /// match is case-sensitive, so "mar" fails and the build date stays unparsed.
        /// </summary>
        private enum EnumMonths
        {
            Jan = 1,
            Feb = 2,
            Mar = 3,
            Apr = 4,
            May = 5,
            Jun = 6,
            Jul = 7,
            Aug = 8,
            Sep = 9,
            Oct = 10,
            Nov = 11,
            Dec = 12,
        }
        public string GetFirmwareVersion()
        {
            return _FirmwareVersion;
        }

        public string GetPcbVersion()
        {
            return _PcbVersion;
        }

        /// <summary>
        /// Returns a "yyyy-MM-dd" string when the build date and time parsed, and otherwise the raw
        /// date text as received.
        /// </summary>
        public string GetBuildDate()
        {
            if (_BuildDateTime.HasValue)
            {
                return string.Format("{0:yyyy-MM-dd}", _BuildDateTime);
            }
            return _BuildDate;
        }

        /// <summary>
        /// Returns only hours and minutes, so the seconds that were parsed are dropped. If parsing
        /// failed, the raw time text is returned instead.
        /// </summary>
        public string GetBuildTime()
        {
            if(_BuildDateTime.HasValue)
            {
                return string.Format("{0:HH:mm}", _BuildDateTime);
            }
            return _BuildTime;
        }

        private string _FirmwareVersion;
        private string _PcbVersion;
        private string _BuildDate;
        private string _BuildTime;
        /// <summary>
        /// This is null until SetDateTime succeeds, and it is set back to null whenever a later
        /// parse fails.
        /// </summary>
        private DateTime? _BuildDateTime = null;

        public ProductionInformationPackage()
        {
            _FirmwareVersion = "";
            _PcbVersion = "";
            _BuildDate = "";
            _BuildTime = "";
        }

        public override void SetPackageDataFromBytes(byte[] packageBytes)
        {
            if (packageBytes == null)
            {
                throw new ArgumentNullException("Package data is null!");
            }
            else if (packageBytes.Length != 62)
            {
                throw new ArgumentNullException("Package data is corrupted!");
            }

            // The fields are read at offsets 8, 20, 32 and 44, each 12 bytes long and cut at the
            // first NUL, as in the product-information reply.
            _FirmwareVersion = Encoding.ASCII.GetString(packageBytes, 8, 12);
            if (_FirmwareVersion.IndexOf("\0") > -1)
            {
                _FirmwareVersion = _FirmwareVersion.Split(new string[] { "\0" }, StringSplitOptions.None)[0];
            }

            _PcbVersion = Encoding.ASCII.GetString(packageBytes, 20, 12);
            if (_PcbVersion.IndexOf("\0") > -1)
            {
                _PcbVersion = _PcbVersion.Split(new string[] { "\0" }, StringSplitOptions.None)[0];
            }

            _BuildDate = Encoding.ASCII.GetString(packageBytes, 32, 12);
            if (_BuildDate.IndexOf("\0") > -1)
            {
                _BuildDate = _BuildDate.Split(new string[] { "\0" }, StringSplitOptions.None)[0];
            }

            _BuildTime = Encoding.ASCII.GetString(packageBytes, 44, 12);
            if (_BuildTime.IndexOf("\0") > -1)
            {
                _BuildTime = _BuildTime.Split(new string[] { "\0" }, StringSplitOptions.None)[0];
            }

            // SetDateTime must run after both _BuildDate and _BuildTime have been assigned,
            // because it reads both of them.
            SetDateTime();
        }

        private void SetDateTime()
        {
            try
            {
                int __nYear = 0;
                int __nMonth = 0;
                int __nDay = 0;
                int __nHour = 0;
                int __nMinute = 0;
                int __nSecond = 0;

                // A one-digit day padded with an extra space, as in "Mmm  d yyyy", splits on
                // single spaces into ["Mmm", "", "d", "yyyy"]. That puts the day at index 2 and
                // the year at index 3. The usual form "Mmm dd yyyy" puts them at indexes 1 and 2.
                if (_BuildDate.IndexOf("  ") > -1)
                {
                    __nYear = Convert.ToInt32(_BuildDate.Split(' ')[3]);
                    __nMonth = (int)Enum.Parse(typeof(EnumMonths), _BuildDate.Split(' ')[0]);
                    __nDay = Convert.ToInt32(_BuildDate.Split(' ')[2]);
                }
                else
                {
                    __nYear = Convert.ToInt32(_BuildDate.Split(' ')[2]);
                    __nMonth = (int)Enum.Parse(typeof(EnumMonths), _BuildDate.Split(' ')[0]);
                    __nDay = Convert.ToInt32(_BuildDate.Split(' ')[1]);
                }
                
                // The time text must look like "HH:mm:ss". Fewer than three parts cause an index
                // error, which is caught below.
                __nHour = Convert.ToInt32(_BuildTime.Split(':')[0]);
                __nMinute = Convert.ToInt32(_BuildTime.Split(':')[1]);
                __nSecond = Convert.ToInt32(_BuildTime.Split(':')[2]);

                _BuildDateTime = new DateTime(__nYear, __nMonth, __nDay, __nHour, __nMinute, __nSecond);
            }
            catch (Exception)
            {
                // Any failure here sets the value to null, including a bad month name, non-numeric
                // text, too few parts or an out-of-range date. Nothing is rethrown.
                _BuildDateTime = null;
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
