/*
 * These tests send NFS-e lots built by Ambiente.NovoLote and check the parsed reply against the
 * raw reply XML and a later lot query by protocol. They also call the remessa proxy's three
 * receive operations directly. The last test feeds EnvioRps.ProcessarXml three reply shapes:
 * SOAP-wrapped, synchronous and error list.
 */
using System.Net;
using System.Xml;
using nfse_thema;
using plugin_thema;
using proxy_thema_rec;
using Xunit;

namespace tests
{
	public class EnvioTestes
	{
		[Fact]
		public void EnviaLoteEmitindoNotasDeCadaRps()
		{
			var envio = Ambiente.NovoLote("31", 2);
			Assert.Equal(HttpStatusCode.OK, envio.enviarDocumentoNfse(Ambiente.Cnpj, false));
			
			var resposta = envio.RetornolrpsRetorno;
			Assert.Equal("31", Ambiente.Item(resposta, ItemsChoiceType3.NumeroLote));
			Assert.IsType<System.DateTime>(Ambiente.Item(resposta, ItemsChoiceType3.DataRecebimento));
			// The protocol read from the parsed reply is checked against the raw reply text and
			// then used to query the lot.
			var protocolo = (string)Ambiente.Item(resposta, ItemsChoiceType3.Protocolo);
			var xml = new XmlDocument();
			// The raw reply comes back as a char array and must become a string before XmlDocument
			// can load it.
			xml.LoadXml(new string(envio.pegarCharArrayXmlRetorno()));
			Assert.Equal(protocolo, xml.GetElementsByTagName("Protocolo")[0].InnerText);
			
			// Both RPS reached the stand-in: the lot holds an NFS-e for each.
			Assert.Equal(2, Ambiente.ConsultarLote(protocolo).GetElementsByTagName("CompNfse").Count);
			
			// Lot "32" with zero as the second argument still gets HTTP OK, so the refusal shows
			// only as code E2 in the returned message list.
			var recusado = Ambiente.NovoLote("32", 0);
			Assert.Equal(HttpStatusCode.OK, recusado.enviarDocumentoNfse(Ambiente.Cnpj, false));
			Assert.Equal("E2", ((ListaMensagemRetorno)Ambiente.Item(recusado.RetornolrpsRetorno, ItemsChoiceType3.ListaMensagemRetorno)).MensagemRetorno[0].Codigo);
		}
		
		[Fact]
		public void ProxyDeRemessaRecebeAsTresOperacoes()
		{
			// The lot is serialized once and the same text is sent to two operations.
			var lote = Ambiente.NovoLote("34", 1).xmlEnvioLoteNotas();
			var proxy = new NFSEremessa { Url = Ambiente.Endereco(typeof(NFSEremessa), "envio") };
			Assert.Contains("<NumeroLote>34</NumeroLote>", proxy.recepcionarLoteRps(lote));
			Assert.Contains("<Protocolo>", proxy.recepcionarLoteRpsDocumento(lote, 1, true));
			// Input that is not XML is answered with code E1, not an exception.
			Assert.Contains("<Codigo>E1</Codigo>", proxy.recepcionarLoteRpsLimitado("sem xml"));
		}
		
		[Fact]
		public void ProcessarXmlLeCadaFormaDeResposta()
		{
			var resposta = "<EnviarLoteRpsResposta xmlns=\"" + Ambiente.Ns + "\"><NumeroLote>7</NumeroLote><Protocolo>P7</Protocolo></EnviarLoteRpsResposta>";
			var envio = new EnvioRps();
			// The reply is escaped inside the return element, so ProcessarXml has to unescape that
			// text before reading it.
			Assert.True(envio.ProcessarXml("<Envelope><Body><return>" + System.Security.SecurityElement.Escape(resposta) + "</return></Body></Envelope>"));
			Assert.Equal("P7", Ambiente.Item(envio.RetornolrpsRetorno, ItemsChoiceType3.Protocolo));
			
			Assert.True(envio.ProcessarXml("<EnviarLoteRpsSincronoResposta xmlns=\"" + Ambiente.Ns + "\"><NumeroLote>8</NumeroLote><Protocolo>P8</Protocolo></EnviarLoteRpsSincronoResposta>"));
			Assert.Equal("P8", envio.RetornolrpsRetornoSincrono.Protocolo);
			Assert.False(envio.temErroMunicipio);
			
			Assert.False(envio.ProcessarXml("<EnviarLoteRpsResposta><ListaMensagemRetorno>"
				+ "<MensagemRetorno><Codigo>E10</Codigo><Mensagem>RPS ja informado</Mensagem></MensagemRetorno>"
				+ "<MensagemRetorno><Codigo>E11</Codigo><Mensagem>Lote vazio</Mensagem></MensagemRetorno>"
				+ "</ListaMensagemRetorno></EnviarLoteRpsResposta>"));
			// An error-list reply makes ProcessarXml return false and sets the flag.
			Assert.True(envio.temErroMunicipio);
			// The codes are expected in the same order as in the reply.
			Assert.Equal(new[] { "E10", "E11" }, comum.listaRetornoMsg.ConvertAll(m => m.Codigo));
			Assert.Equal("Lote vazio", comum.listaRetornoMsg[1].Mensagem);
		}
	}
}
