// Stand-in for the municipality's NFS-e web service (ABRASF 1.0 over SOAP 1.1), which can't be reached
// from here. It keeps the lots it receives and the NFS-e it issues in memory and answers the operations
// of the generated proxies: send a lot, the four queries and the cancellation.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace ServidorNfse
{
	public class Servidor
	{
		static readonly XNamespace ns = "http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd";
		static readonly XNamespace soap = "http://schemas.xmlsoap.org/soap/envelope/";
		static readonly XNamespace binding = "http://server.nfse.thema.inf.br";
		
		// The root of each operation's reply.
		static readonly Dictionary<string, string> raizes = new Dictionary<string, string> {
			{ "recepcionarLoteRps", "EnviarLoteRpsResposta" },
			{ "recepcionarLoteRpsDocumento", "EnviarLoteRpsResposta" },
			{ "recepcionarLoteRpsLimitado", "EnviarLoteRpsResposta" },
			{ "consultarNfse", "ConsultarNfseResposta" },
			{ "consultarLoteRps", "ConsultarLoteRpsResposta" },
			{ "consultarNfsePorRps", "ConsultarNfseRpsResposta" },
			{ "consultarSituacaoLoteRps", "ConsultarSituacaoLoteRpsResposta" },
			{ "cancelarNfse", "CancelarNfseResposta" },
		};
		
		class Nfse
		{
			public string Numero, CodigoVerificacao, Protocolo, Cnpj;
			public DateTime DataEmissao;
			public XElement IdentificacaoRps;
			public bool Cancelada;
		}
		
		// NumeroLote by protocol, and every NFS-e issued.
		readonly Dictionary<string, string> lotes = new Dictionary<string, string>();
		readonly List<Nfse> notas = new List<Nfse>();
		readonly HttpListener ouvinte = new HttpListener();
		
		static void Main(string[] args)
		{
			var prefixo = args.Length > 0 ? args[0] : "http://127.0.0.1:18080/";
			new Servidor().Iniciar(prefixo);
			Console.WriteLine("ServidorNfse em " + prefixo);
			Thread.Sleep(Timeout.Infinite);
		}
		
		/// <summary>
		/// Listens on the prefix and answers one request at a time on a background thread.
		/// </summary>
		public void Iniciar(string prefixo)
		{
			ouvinte.Prefixes.Add(prefixo);
			ouvinte.Start();
			new Thread(() => { while (true) Atender(ouvinte.GetContext()); }) { IsBackground = true }.Start();
		}
		
		void Atender(HttpListenerContext contexto)
		{
			XElement corpo;
			try {
				string texto;
				using (var leitor = new StreamReader(contexto.Request.InputStream))
					texto = leitor.ReadToEnd();
				// The operation is the first element in Body; the municipality's XML is the text of its
				// "xml" child (generated proxies) or its own text (CDATA).
				var operacao = XDocument.Parse(texto).Descendants(soap + "Body").Elements().First();
				var xml = operacao.Elements().FirstOrDefault(e => e.Name.LocalName == "xml");
				var resposta = Responder(operacao.Name.LocalName, xml != null ? xml.Value : operacao.Value);
				corpo = new XElement(binding + (operacao.Name.LocalName + "Response"), new XElement(binding + "return", resposta.ToString(SaveOptions.DisableFormatting)));
			}
			catch (Exception erro) {
				contexto.Response.StatusCode = 500;
				corpo = new XElement(soap + "Fault", new XElement("faultcode", "soapenv:Server"), new XElement("faultstring", erro.Message));
			}
			var envelope = new XElement(soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soapenv", soap), new XElement(soap + "Body", corpo));
			var bytes = Encoding.UTF8.GetBytes(envelope.ToString(SaveOptions.DisableFormatting));
			contexto.Response.ContentType = "text/xml; charset=utf-8";
			contexto.Response.ContentLength64 = bytes.Length;
			contexto.Response.OutputStream.Write(bytes, 0, bytes.Length);
			contexto.Response.Close();
		}
		
		/// <summary>
		/// This stub accepts any well-formed request: it does no schema validation, checks no
		/// signature or certificate and never compares QuantidadeRps with the RPS sent. An ABRASF
		/// municipal service rejects a lot that fails its schema or signature.
		/// </summary>
		XElement Responder(string operacao, string texto)
		{
			var raiz = ns + raizes[operacao];
			XElement pedido;
			try {
				pedido = XElement.Parse(texto);
			}
			catch (System.Xml.XmlException) {
				return Erro(raiz, "E1", "O XML enviado não é válido", "Envie um XML bem formado");
			}
			var protocolo = Valor(pedido, "Protocolo");
			switch (operacao) {
				case "consultarNfse":
					var numero = Valor(pedido, "NumeroNfse");
					return Lista(raiz, notas.Where(n => n.Cnpj == Valor(pedido, "Cnpj") && (numero == null || n.Numero == numero)));
				case "consultarLoteRps":
					return Lista(raiz, notas.Where(n => n.Protocolo == protocolo));
				case "consultarNfsePorRps":
					var nota = notas.FirstOrDefault(n => ChaveRps(n.IdentificacaoRps) == ChaveRps(pedido));
					return nota != null ? new XElement(raiz, CompNfse(nota)) : Erro(raiz, "E4", "Nenhuma NFS-e para o RPS", "Confira o número, a série e o tipo do RPS");
				case "consultarSituacaoLoteRps":
					// The stub reports any known protocol as situation 4 at once, while a
					// municipal service reports the lot's actual processing state.
					if (!lotes.ContainsKey(protocolo ?? ""))
						return Erro(raiz, "E3", "Protocolo não encontrado", "Informe o protocolo recebido no envio do lote");
					// 4: processed without errors.
					return new XElement(raiz, new XElement(ns + "NumeroLote", lotes[protocolo]), new XElement(ns + "Situacao", 4));
				case "cancelarNfse":
					return Cancelar(raiz, pedido);
				default:
					return Receber(raiz, pedido);
			}
		}
		
		XElement Receber(XName raiz, XElement pedido)
		{
			var numeroLote = Valor(pedido, "NumeroLote");
			var listaRps = pedido.Descendants().Where(e => e.Name.LocalName == "InfRps").ToList();
			if (numeroLote == null || listaRps.Count == 0)
				return Erro(raiz, "E2", "Lote sem número ou sem RPS", "Informe NumeroLote e ao menos um Rps");
			
			var protocolo = (1000 + lotes.Count).ToString();
			lotes[protocolo] = numeroLote;
			foreach (var infRps in listaRps) {
				notas.Add(new Nfse {
					Numero = (notas.Count + 1).ToString(),
					CodigoVerificacao = Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper(),
					Protocolo = protocolo,
					Cnpj = Valor(pedido, "Cnpj"),
					DataEmissao = DateTime.Now,
					IdentificacaoRps = infRps.Elements().FirstOrDefault(e => e.Name.LocalName == "IdentificacaoRps"),
				});
			}
			return new XElement(raiz, new XElement(ns + "NumeroLote", numeroLote), new XElement(ns + "DataRecebimento", DateTime.Now.ToString("s")), new XElement(ns + "Protocolo", protocolo));
		}
		
		XElement Cancelar(XName raiz, XElement pedido)
		{
			var identificacao = pedido.Descendants().FirstOrDefault(e => e.Name.LocalName == "IdentificacaoNfse");
			var nota = identificacao == null ? null : notas.FirstOrDefault(n => n.Numero == Valor(identificacao, "Numero") && !n.Cancelada);
			if (nota == null)
				return Erro(raiz, "E5", "NFS-e não encontrada ou já cancelada", "Informe uma NFS-e emitida e não cancelada");
			
			nota.Cancelada = true;
			var pedidoRecebido = identificacao.Ancestors().First(e => e.Name.LocalName == "Pedido");
			return new XElement(raiz, new XElement(ns + "Cancelamento", new XElement(ns + "Confirmacao", new XAttribute("Id", "Confirmacao" + nota.Numero), pedidoRecebido,
				new XElement(ns + "InfConfirmacaoCancelamento", new XElement(ns + "Sucesso", "true"), new XElement(ns + "DataHora", DateTime.Now.ToString("s"))))));
		}
		
		XElement Lista(XName raiz, IEnumerable<Nfse> achadas)
		{
			if (!achadas.Any())
				return Erro(raiz, "E4", "Nenhuma NFS-e encontrada", "Confira os dados da consulta");
			return new XElement(raiz, new XElement(ns + "ListaNfse", achadas.Select(CompNfse)));
		}
		
		static XElement CompNfse(Nfse nota)
		{
			return new XElement(ns + "CompNfse", new XElement(ns + "Nfse", new XElement(ns + "InfNfse",
				new XElement(ns + "Numero", nota.Numero), new XElement(ns + "CodigoVerificacao", nota.CodigoVerificacao),
				new XElement(ns + "DataEmissao", nota.DataEmissao.ToString("s")), nota.IdentificacaoRps)));
		}
		
		static XElement Erro(XName raiz, string codigo, string mensagem, string correcao)
		{
			return new XElement(raiz, new XElement(ns + "ListaMensagemRetorno", new XElement(ns + "MensagemRetorno",
				new XElement(ns + "Codigo", codigo), new XElement(ns + "Mensagem", mensagem), new XElement(ns + "Correcao", correcao))));
		}
		
		// The first element below e with that local name, whatever its namespace.
		static string Valor(XElement e, string nome)
		{
			var achado = e.Descendants().FirstOrDefault(d => d.Name.LocalName == nome);
			return achado == null ? null : achado.Value;
		}
		
		static string ChaveRps(XElement e)
		{
			return e == null ? null : Valor(e, "Numero") + "/" + Valor(e, "Serie") + "/" + Valor(e, "Tipo");
		}
	}
}
