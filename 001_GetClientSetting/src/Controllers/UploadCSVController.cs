using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Net;
using System.Net.Http;

using System.Web.Http;
using System.Web;


namespace GetClientSetting.Controllers
{
    public class UploadCSVController : ApiController
    {
        [HttpPost]
        public async Task<IHttpActionResult> PostFormData()
        {
            try
            {
                // Check if the request contains multipart/form-data.
                if (!Request.Content.IsMimeMultipartContent())
                {
                    throw new HttpResponseException(HttpStatusCode.UnsupportedMediaType);
                }
                string root = HttpContext.Current.Server.MapPath("~/Data");
                var provider = new MultipartFormDataStreamProvider(root);

                // Read the form data and return an async task.
                await Request.Content.ReadAsMultipartAsync(provider);

                // This illustrates how to get the form data.
                string csvNo = string.Empty;
                // Only the last form value seen survives as csvNo, whatever its key.
                foreach (string key in provider.FormData.AllKeys)
                {
                    foreach (string val in provider.FormData.GetValues(key))
                    {
                        csvNo = val;
                        Trace.WriteLine(string.Format("{0}: {1}", key, val));
                    }
                }


                var nowDate = DateTime.Now;

                var fmtDate = nowDate.ToString("yyyyMMddHHmmss");

                //csvNoがブランクなら日付
                if (csvNo == string.Empty)
                {
                    csvNo = fmtDate;
                }

                // GetFileName drops any directory part of the client value, so the file stays
                // under Data.
                string toFileName = root + @"/" + Path.GetFileName(csvNo) + "_" + fmtDate + ".csv";

                // This illustrates how to get the file names for uploaded files.
                foreach (var file in provider.FileData)
                {
                    // Every uploaded file gets the same target name, so a second file makes Move
                    // throw; a name collision within the same second does the same.
                    File.Move(file.LocalFileName, toFileName);

                }
            }
            catch (HttpResponseException)
            {
                // The 415 above reaches the caller as it is.
                throw;
            }
            catch (Exception e)
            {
                // A failed read or move is answered with 500, so the caller knows that nothing
                // was stored.
                Console.WriteLine(e.Message);
                return InternalServerError();
            }

            return Ok();
        }
    }
}
