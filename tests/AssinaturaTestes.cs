/*
 * Signs a small LoteRps with the certificate found for the test CNPJ and checks that the Signature
 * is appended last and references "#L1". It also checks that SignedXml accepts the signature and
 * that any later change breaks it. A CNPJ with no certificate must fail with an error naming it.
 */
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
			var lote = "<LoteRps Id=\"L1\" xmlns=\"" + Ambiente.Ns + "\"><NumeroLote>1</NumeroLote></LoteRps>";
			var doc = new XmlDocument();
			doc.LoadXml(lote);
			new EnvioRps().assinaLoteRps(doc, Ambiente.Cnpj);
			
			var assinatura = (XmlElement)doc.DocumentElement.LastChild;
			Assert.Equal("Signature", assinatura.LocalName);
			Assert.Equal("#L1", assinatura.GetElementsByTagName("Reference", assinatura.NamespaceURI)[0].Attributes["URI"].Value);
			Assert.True(Ambiente.AssinaturaConfere(doc.OuterXml));
			// The text overload hands back the lot it signed.
			Assert.True(Ambiente.AssinaturaConfere(new EnvioRps().assinaLoteRps(lote, Ambiente.Cnpj)));
			
			var lista = CancelamentoNfse.pegarListaEnvio(doc.OuterXml.ToCharArray(), "LoteRps", Ambiente.Ns);
			Assert.Equal("L1", ((XmlElement)lista[0]).GetAttribute("Id"));
			
			// Changes NumeroLote from 1 to 2 after signing, so the digest over #L1 no longer
			// matches.
			doc.DocumentElement.FirstChild.InnerText = "2";
			Assert.False(Ambiente.AssinaturaConfere(doc.OuterXml));
		}
		
		[Fact]
		public void CnpjSemCertificadoFalhaNomeandoOCnpj()
		{
			var erro = Assert.ThrowsAny<Exception>(() => Seguranca.xmlConfiguraChaveSeguranca(new XmlDocument(), "99888777000166"));
			Assert.Contains("99888777000166", erro.Message);
		}
	}
}
