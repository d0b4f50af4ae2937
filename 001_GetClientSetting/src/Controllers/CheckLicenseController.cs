/*
 * Decides whether the service is licensed. ReturnLicensed reads License/license.txt as Shift_JIS.
 * checkLicense strips hyphens, 3DES-decrypts the text through Cryptography, converts the Base62
 * result to a number and reads its digits as a date. The result is true only if that date parses
 * and is today or later; a missing file or any exception gives false.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Xml.Serialization;

using System.Text;
using System.Net.Http.Headers;

using System.Web.Http;
using System.Web;



namespace GetClientSetting.Controllers
{
    public class CheckLicenseController : ApiController
    {
        [HttpGet]
        // GET api/<controller>
        public bool ReturnLicensed()
        {
            bool ret = false;
            string licenseDate = string.Empty;

            string licensePath = Path.Combine(HttpContext.Current.Server.MapPath("~/License"), "license.txt");
            try { 
                if (File.Exists(licensePath))
                {

                    using (StreamReader sr = new StreamReader(licensePath, System.Text.Encoding.GetEncoding("shift_jis")))
                    {
                        licenseDate = sr.ReadToEnd();
                    }

                    ret = checkLicense(licenseDate);
                }
            }
            catch {
            }

            return ret;
        }

        private bool checkLicense(string license)
        {
            bool ret = false;

            try { 
                //3DES複合
                string decrypeBase62 = Cryptography.DecryptoStringWith3DES(license.Replace("-", string.Empty).Trim());
                //Base62変換

                string decrypeDate = Cryptography.Base62ToInt64(decrypeBase62).ToString();

                //年月日に整形
                string fmtDate = string.Format("{0}/{1}/{2}", decrypeDate.Substring(0, 4), decrypeDate.Substring(4, 2), decrypeDate.Substring(6, 2));


                DateTime parseDate = DateTime.Today;

                // Digits are split 4-2-2, so 12345678 becomes "1234/56/78", which fails to parse
                // and gives false. Fewer than eight digits, or the -1 that an invalid Base62
                // character yields, make Substring throw into the catch.
                if (DateTime.TryParse(fmtDate, out parseDate) && parseDate >= DateTime.Today)
                {
                    ret = true;
                }
            }
            catch {
            }

            return ret;

        }
    }
}
