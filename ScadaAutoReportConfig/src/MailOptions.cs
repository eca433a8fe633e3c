using System.Xml;

namespace Scada.AutoReport.Config
{
    /// <summary>
    /// Represents the message options.
    /// <para>Представляет параметры сообщения.</para>
    /// </summary>
    [Serializable]
    public class MailOptions
    {
        /// <summary>
        /// Gets or sets a value indicating whether to send emails after the report execution.
        /// </summary>
        public bool Enabled { get; set; } = true;

        /// <summary>
        /// Gets or sets the email recipient.
        /// </summary>
        public string To { get; set; } = "";

        /// <summary>
        /// Gets or sets the email subject.
        /// </summary>
        public string Subject { get; set; } = "";

        /// <summary>
        /// Gets or sets the email message.
        /// </summary>
        public string Message { get; set; } = "";


        /// <summary>
        /// Loads the configuration from the XML node.
        /// </summary>
        public void LoadFromXml(XmlNode xmlNode)
        {
            ArgumentNullException.ThrowIfNull(xmlNode, nameof(xmlNode));

            // Unlike GeneralOptions, no fallback is passed, so a missing child resets the value
            // rather than keeping the default of true.
            Enabled = xmlNode.GetChildAsBool("Enabled");
            To = xmlNode.GetChildAsString("To");
            Subject = xmlNode.GetChildAsString("Subject");
            Message = xmlNode.GetChildAsString("Message");
        }

        /// <summary>
        /// Saves the configuration in the XML node.
        /// </summary>
        public void SaveToXml(XmlElement xmlElem)
        {
            ArgumentNullException.ThrowIfNull(xmlElem, nameof(xmlElem));

            // Enabled is always written, so a file saved here restores it exactly when loaded.
            xmlElem.AppendElem("Enabled", Enabled);
            xmlElem.AppendElem("To", To);
            xmlElem.AppendElem("Subject", Subject);
            xmlElem.AppendElem("Message", Message);
        }
    }
}
