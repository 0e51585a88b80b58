using System;
using System.Xml;
using plugin_thema;
using Xunit;

namespace tests
{
	public class AssinaturaTestes
	{
		[Fact]
		public void AssinaLoteComCertificadoDoCnpj()
		{
			var doc = new XmlDocument();
			doc.LoadXml("<LoteRps Id=\"L1\" xmlns=\"" + Ambiente.Ns + "\"><NumeroLote>1</NumeroLote></LoteRps>");
			new EnvioRps().assinaLoteRps(doc, Ambiente.Cnpj);
			
			var assinatura = (XmlElement)doc.DocumentElement.LastChild;
			Assert.Equal("Signature", assinatura.LocalName);
			Assert.Equal("#def:L1", assinatura.GetElementsByTagName("Reference", assinatura.NamespaceURI)[0].Attributes["URI"].Value);
			Assert.True(Confere(doc));
			
			var lista = CancelamentoNfse.pegarListaEnvio(doc.OuterXml.ToCharArray(), "LoteRps", Ambiente.Ns);
			Assert.Equal("L1", ((XmlElement)lista[0]).GetAttribute("Id"));
			
			doc.DocumentElement.FirstChild.InnerText = "2";
			Assert.False(Confere(doc));
		}
		
		[Fact]
		public void CnpjSemCertificadoFalhaNomeandoOCnpj()
		{
			var erro = Assert.ThrowsAny<Exception>(() => Seguranca.xmlConfiguraChaveSeguranca(new XmlDocument(), "99888777000166"));
			Assert.Contains("99888777000166", erro.Message);
		}
		
		static bool Confere(XmlDocument doc)
		{
			var texto = new XmlDocument();
			texto.LoadXml(doc.OuterXml);
			var assinado = new nfsetipos.Criptografia.SignedXml(texto);
			assinado.LoadXml((XmlElement)texto.DocumentElement.LastChild);
			return assinado.CheckSignature();
		}
	}
}
