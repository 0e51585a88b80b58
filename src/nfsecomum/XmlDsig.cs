using System.Xml;

namespace nfsecomum.XML.Assinatura
{
	public class XmlDsig
	{
		/// <summary>
		/// The elements named nomeTag in the namespace pathXml that hold a ds:Signature child.
		/// </summary>
		static public XmlNodeList obterElementsSigned(XmlDocument doc, string nomeTag, string pathXml)
		{
			var nsmgr = new XmlNamespaceManager(doc.NameTable);
			nsmgr.AddNamespace("n", pathXml);
			nsmgr.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");
			return doc.SelectNodes("//n:" + nomeTag + "[ds:Signature]", nsmgr);
		}
	}
}
