/*
 * Defines the shape of ClientSetting.xml and a generic helper that turns XML text into such an
 * object with XmlSerializer.
 */
using System.IO;
using System.Xml.Serialization;

namespace GetClientSetting.Controllers
{
    /// <summary>
    /// Matches a root SetXmlData element holding DailyThreshold and DelaySetting. The values stay
    /// strings, so nothing here checks that they are numbers, and absent elements leave their
    /// fields null.
    /// </summary>
    [XmlRoot("SetXmlData")]
    public class SetXmlData
    {
        /// <summary>
        /// 日次閾値
        /// </summary>
        [XmlElement("DailyThreshold")]
        public string DailyThreshold;

        /// <summary>
        /// 遅延設定
        /// </summary>
        [XmlElement("DelaySetting")]
        public Delay DelaySetting;

    }

    /// <summary>
    /// 遅延設定
    /// </summary>
    public class Delay
    {
        /// <summary>
        /// 最初の送信のディレイ設定
        /// </summary>
        [XmlElement("FirstDelay")]
        public string FirstDelay;

        /// <summary>
        /// リトライの送信のディレイ設定
        /// </summary>
        [XmlElement("RetryDelay")]
        public string RetryDelay;

        /// <summary>
        /// リトライの送信のリトライ回数
        /// </summary>
        [XmlElement("RetryCount")]
        public string RetryCount;

    }

    /// <summary>
    /// シリアライザ・デシリアライザ
    /// </summary>
    public class Serializer
    {
        /// <summary>
        /// Xml文字列をXmlDataクラスにデシリアライズします
        /// </summary>
        public static T LoadXmlDataString<T>(string xmltext) where T : class
        {
            var serializer = new XmlSerializer(typeof(T));

            var stringReader = new StringReader(xmltext);
            // Throws InvalidOperationException when the text is not well-formed or its root
            // differs from T's XmlRoot; the caller catches that.
            var xml = (T)serializer.Deserialize(stringReader);
            stringReader.Close();

            return xml;
        }
    }
}
