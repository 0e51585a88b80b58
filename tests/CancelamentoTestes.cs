/*
 * Sends lot "51" of two RPS to the shared in-memory server and takes the first NFS-e number from
 * the lot query. It then sends the signed cancellation twice. The first send must be confirmed and
 * echo the number; the second must be refused with E5, because the server has already marked the
 * note cancelled. The same request is posted once more through a hand-built envelope and through
 * the generated proxy, and both must give the same refusal.
 */
using System.Net;
using System.Xml;
using nfse_thema;
using plugin_thema;
using proxy_thema_can;
using Xunit;

namespace tests
{
	public class CancelamentoTestes
	{
		[Fact]
		public void CancelaNotaUmaVezSo()
		{
			var envio = Ambiente.NovoLote("51", 2);
			envio.enviarDocumentoNfse(Ambiente.Cnpj, false);
			var numero = Ambiente.ConsultarLote((string)Ambiente.Item(envio.RetornolrpsRetorno, ItemsChoiceType3.Protocolo)).GetElementsByTagName("Numero")[0].InnerText;
			
			var cancelamento = new CancelamentoNfse();
			cancelamento.TCCancelarNfseEnvio = new CancelarNfseEnvio { Pedido = new PedidoCancelamento { InfPedidoCancelamento = new InfPedidoCancelamento {
				Id = "C" + numero,
				IdentificacaoNfse = new IdentificacaoNfse { Numero = numero, Cnpj = Ambiente.Cnpj, InscricaoMunicipal = "12345", CodigoMunicipio = 4311403 },
				CodigoCancelamento = "1",
			} } };
			var pedido = new XmlDocument();
			pedido.LoadXml(cancelamento.xmlEnvio());
			Assert.Equal("Pedido", pedido.DocumentElement.FirstChild.Name);
			// Signing must come before sending and before the check, so that Pedido carries its
			// Signature.
			cancelamento.assinaXmlEnvio();
			Assert.True(Ambiente.AssinaturaConfere(cancelamento.xmlEnvio()));
			Assert.Equal(HttpStatusCode.OK, cancelamento.enviarDocumentoNfse("", false));
			Assert.True(cancelamento.TCCancelarNfseRetorno.Cancelamento.Confirmacao.InfConfirmacaoCancelamento.Sucesso);
			Assert.Equal(numero, cancelamento.TCCancelarNfseRetorno.Cancelamento.Confirmacao.Pedido.InfPedidoCancelamento.IdentificacaoNfse.Numero);
			new XmlDocument().LoadXml(new string(cancelamento.pegarCharArrayXmlRetorno()));
			
			// The repeated request still gets HTTP 200: the refusal travels as an E5 message with
			// Cancelamento left null.
			Assert.Equal(HttpStatusCode.OK, cancelamento.enviarDocumentoNfse("", false));
			Assert.Null(cancelamento.TCCancelarNfseRetorno.Cancelamento);
			Assert.Equal("E5", cancelamento.TCCancelarNfseRetorno.ListaMensagemRetorno.MensagemRetorno[0].Codigo);
			var recusa = new string(cancelamento.pegarCharArrayXmlRetorno());
			
			var endereco = Ambiente.Endereco(typeof(NFSEcancelamento), "Cancelamento");
			// Escape turns <, >, & and quotes into entities, so the request travels as the text of
			// the xml child, which the server reads through its Value.
			var soap = new WebClient().UploadString(endereco, "<soapenv:Envelope xmlns:soapenv=\"http://schemas.xmlsoap.org/soap/envelope/\"><soapenv:Body>"
				+ "<cancelarNfse xmlns=\"http://server.nfse.thema.inf.br\"><xml>" + System.Security.SecurityElement.Escape(cancelamento.xmlEnvio()) + "</xml></cancelarNfse></soapenv:Body></soapenv:Envelope>");
			Assert.Equal(recusa, new string(CancelamentoNfse.pegarRespostaCancelamento(soap)));
			Assert.Contains("<Codigo>E5</Codigo>", new NFSEcancelamento { Url = endereco }.cancelarNfse(cancelamento.xmlEnvio()));
		}
	}
}
