/*
 * Serves the client settings: it loads Setting/ClientSetting.xml, turns it back into text and
 * deserializes that into SetXmlData through Serializer. A missing file, malformed XML or a
 * document that doesn't match SetXmlData all return null.
 */
using System.IO;
using System.Net.Http;
using System.Web.Http;
using System.Web;
using System.Xml.Linq;
using System;

namespace GetClientSetting.Controllers
{
    public class GetClientSettingController : ApiController
    {
        [HttpGet]
        public SetXmlData ReadClientSetting()
        {
            try { 
            // 取得するパスを適宜指定
                string settingPath = Path.Combine(HttpContext.Current.Server.MapPath("~/Setting"), "ClientSetting.xml");
                if (File.Exists(settingPath))
                {
                    XDocument xDocument = XDocument.Load(settingPath); // XMLファイルをXDocumentオブジェクトにロード。

                    return Serializer.LoadXmlDataString<SetXmlData>(xDocument.ToString());

                }

                return null;
            }
            catch (Exception)
            {
                return null;
            }

        }
    }
}
