using System.Xml;

namespace nfsetipos.Criptografia
{
	public class SignedXml : System.Security.Cryptography.Xml.SignedXml
	{
		public SignedXml(XmlDocument documento) : base(documento)
		{
		}
	}
	
	public class Reference : System.Security.Cryptography.Xml.Reference
	{
		public Reference(string uri) : base(uri)
		{
		}
	}
	
	public class XmlDsigEnvelopedSignatureTransform : System.Security.Cryptography.Xml.XmlDsigEnvelopedSignatureTransform
	{
	}
	
	public class XmlDsigC14NTransform : System.Security.Cryptography.Xml.XmlDsigC14NTransform
	{
		public XmlDsigC14NTransform(bool includeComments) : base(includeComments)
		{
		}
	}
	
	public class KeyInfo : System.Security.Cryptography.Xml.KeyInfo
	{
	}
	
	public class KeyInfoX509Data : System.Security.Cryptography.Xml.KeyInfoX509Data
	{
		public KeyInfoX509Data(System.Security.Cryptography.X509Certificates.X509Certificate certificado) : base(certificado)
		{
		}
	}
}
