/*
 * Declares the ABRASF NFS-e request and reply messages as classes that XmlSerializer maps onto XML
 * in the Abrasf.Ns namespace. Plain public fields become child elements in declaration order,
 * fields marked XmlAttribute become attributes, and fields marked XmlIgnore (IdLoteRps, Origem,
 * ItemsElementName) never appear in the XML. Requests (LoteRps, the query messages,
 * CancelarNfseEnvio) are built by the caller and serialized. Replies are deserialized from the
 * municipality's text. MensagemRetorno can also be read by hand from a fragment of a reply.
 */
using System;
using System.Xml.Serialization;

namespace nfse_thema
{
	static class Abrasf
	{
		public const string Ns = "http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd";
	}
	
	[XmlType(Namespace = Abrasf.Ns)]
	[XmlRoot("cancelarNfseEnvio", Namespace = Abrasf.Ns)]
	public class CancelarNfseEnvio
	{
		public PedidoCancelamento Pedido;
	}
	
	[XmlType(Namespace = Abrasf.Ns)]
	public class PedidoCancelamento
	{
		public InfPedidoCancelamento InfPedidoCancelamento;
		// The signature of InfPedidoCancelamento, kept by assinaXmlEnvio.
		[XmlAnyElement("Signature", Namespace = "http://www.w3.org/2000/09/xmldsig#")]
		public System.Xml.XmlElement Signature;
	}
	
	[XmlType(Namespace = Abrasf.Ns)]
	public class InfPedidoCancelamento
	{
		[XmlAttribute]
		public string Id;
		public IdentificacaoNfse IdentificacaoNfse;
		public string CodigoCancelamento;
	}
	
	[XmlType(Namespace = Abrasf.Ns)]
	public class IdentificacaoNfse
	{
		public string Numero;
		public string Cnpj;
		public string InscricaoMunicipal;
		/// <summary>
		/// Int fields are always written, as 0 when unset, while XmlSerializer leaves out string
		/// fields that are null.
		/// </summary>
		public int CodigoMunicipio;
	}
	
	[XmlType(Namespace = Abrasf.Ns)]
	[XmlRoot("CancelarNfseResposta", Namespace = Abrasf.Ns)]
	public class CancelarNfseRetorno
	{
		/// <summary>
		/// A reply fills either Cancelamento or ListaMensagemRetorno; a refused cancellation leaves
		/// Cancelamento null and carries the error code in the list.
		/// </summary>
		public Cancelamento Cancelamento;
		public ListaMensagemRetorno ListaMensagemRetorno;
	}
	
	[XmlType(Namespace = Abrasf.Ns)]
	public class Cancelamento
	{
		public Confirmacao Confirmacao;
	}
	
	[XmlType(Namespace = Abrasf.Ns)]
	public class Confirmacao
	{
		[XmlAttribute]
		public string Id;
		/// <summary>
		/// Echoes the Pedido that was sent, so the cancelled number can be read back from the
		/// confirmation.
		/// </summary>
		public PedidoCancelamento Pedido;
		public InfConfirmacaoCancelamento InfConfirmacaoCancelamento;
	}
	
	[XmlType(Namespace = Abrasf.Ns)]
	public class InfConfirmacaoCancelamento
	{
		public bool Sucesso;
		public DateTime DataHora;
	}
	
	[XmlType(Namespace = Abrasf.Ns)]
	[XmlRoot("consultarNfseEnvio", Namespace = Abrasf.Ns)]
	public class ConsultarNfseEnvio
	{
		public IdentificacaoPrestador Prestador;
		public string NumeroNfse;
		public PeriodoEmissao PeriodoEmissao;
	}
	
	[XmlType(Namespace = Abrasf.Ns)]
	public class IdentificacaoPrestador
	{
		public string Cnpj;
		public string InscricaoMunicipal;
	}
	
	[XmlType(Namespace = Abrasf.Ns)]
	public class PeriodoEmissao
	{
		/// <summary>
		/// DataType date writes only the day, as yyyy-MM-dd, and drops the time of day.
		/// </summary>
		[XmlElement(DataType = "date")]
		public DateTime DataInicial;
		[XmlElement(DataType = "date")]
		public DateTime DataFinal;
	}
	
	[XmlType(Namespace = Abrasf.Ns)]
	[XmlRoot("LoteRps", Namespace = Abrasf.Ns)]
	public class LoteRps
	{
		[XmlAttribute]
		public string Id;
		public string NumeroLote;
		public string Cnpj;
		public string InscricaoMunicipal;
		public int QuantidadeRps;
		/// <summary>
		/// Serialized as a ListaRps wrapper with one Rps element per array entry; QuantidadeRps is
		/// not compared with the array length here.
		/// </summary>
		[XmlArrayItem("Rps")]
		public Rps[] ListaRps;
		// Where the lot goes; not part of the XML.
		[XmlIgnore]
		public IdLoteRps IdLoteRps = new IdLoteRps();
	}
	
	public class IdLoteRps
	{
		public int Codigomunicipio;
	}
	
	[XmlType(Namespace = Abrasf.Ns)]
	public class Rps
	{
		public InfRps InfRps;
	}
	
	[XmlType(Namespace = Abrasf.Ns)]
	public class InfRps
	{
		[XmlAttribute]
		public string Id;
		public IdentificacaoRps IdentificacaoRps;
		public DateTime DataEmissao;
		public int NaturezaOperacao;
		public int OptanteSimplesNacional;
		public int IncentivadorCultural;
		public int Status;
		public Servico Servico;
		public IdentificacaoPrestador Prestador;
	}
	
	[XmlType(Namespace = Abrasf.Ns)]
	public class IdentificacaoRps
	{
		public string Numero;
		public string Serie;
		public int Tipo;
	}
	
	[XmlType(Namespace = Abrasf.Ns)]
	public class Servico
	{
		public Valores Valores;
		public string ItemListaServico;
		public string Discriminacao;
		public int CodigoMunicipio;
	}
	
	[XmlType(Namespace = Abrasf.Ns)]
	public class Valores
	{
		public decimal ValorServicos;
		public int IssRetido;
	}
	
	[XmlType(Namespace = Abrasf.Ns)]
	[XmlRoot("EnviarLoteRpsResposta", Namespace = Abrasf.Ns)]
	public class EnviarLoteRpsResposta
	{
		/// <summary>
		/// XmlChoiceIdentifier fills ItemsElementName in step with Items, each name telling which
		/// element the item came from. A reply of NumeroLote, DataRecebimento and Protocolo gives
		/// Items of [string, DateTime, string] and the names [NumeroLote, DataRecebimento,
		/// Protocolo]. Callers find an element with Array.IndexOf on the names and read Items at
		/// that index.
		/// </summary>
		[XmlElement("DataRecebimento", typeof(DateTime))]
		[XmlElement("ListaMensagemRetorno", typeof(ListaMensagemRetorno))]
		[XmlElement("NumeroLote", typeof(string))]
		[XmlElement("Protocolo", typeof(string))]
		[XmlChoiceIdentifier("ItemsElementName")]
		public object[] Items;
		[XmlIgnore]
		public ItemsChoiceType3[] ItemsElementName;
	}
	
	[XmlType(Namespace = Abrasf.Ns)]
	[XmlRoot("EnviarLoteRpsSincronoResposta", Namespace = Abrasf.Ns)]
	public class EnviarLoteRpsSincronoResposta
	{
		public string NumeroLote;
		public DateTime DataRecebimento;
		public string Protocolo;
		public ListaMensagemRetorno ListaMensagemRetorno;
	}
	
	[XmlType(Namespace = Abrasf.Ns)]
	public class ListaMensagemRetorno
	{
		/// <summary>
		/// XmlElement on an array writes each MensagemRetorno directly under ListaMensagemRetorno,
		/// with no extra wrapper element.
		/// </summary>
		[XmlElement("MensagemRetorno")]
		public MensagemRetorno[] MensagemRetorno;
	}
	
	[XmlType(Namespace = Abrasf.Ns)]
	public class MensagemRetorno
	{
		public string Codigo;
		public string Mensagem;
		public string Correcao;
		// Where the message came from; not part of the XML.
		[XmlIgnore]
		public string Origem;
		
		public MensagemRetorno()
		{
		}
		
		/// <summary>
		/// Reads the message from a fragment that runs from "&lt;MensagemRetorno&gt;" up to, not
		/// including, its end tag.
		/// </summary>
		public MensagemRetorno(string fragmento, string origem)
		{
			var doc = new System.Xml.XmlDocument();
			// Keeps LoadXml from resolving any DTD or external entity the fragment names.
			doc.XmlResolver = null;
			doc.LoadXml(fragmento + "</MensagemRetorno>");
			// Only direct children are matched, by local name, so a namespace prefix on them is
			// ignored; other children are skipped, and a repeated child keeps its last value.
			foreach (System.Xml.XmlNode no in doc.DocumentElement.ChildNodes) {
				if (no.LocalName == "Codigo")
					this.Codigo = no.InnerText;
				else if (no.LocalName == "Mensagem")
					this.Mensagem = no.InnerText;
				else if (no.LocalName == "Correcao")
					this.Correcao = no.InnerText;
			}
			this.Origem = origem;
		}
	}
	
	[XmlType(Namespace = Abrasf.Ns)]
	[XmlRoot("ConsultarNfseRpsEnvio", Namespace = Abrasf.Ns)]
	public class ConsultarNfseRpsEnvio
	{
		public IdentificacaoRps IdentificacaoRps;
		public IdentificacaoPrestador Prestador;
	}
	
	[XmlType(Namespace = Abrasf.Ns)]
	[XmlRoot("ConsultarLoteRpsEnvio", Namespace = Abrasf.Ns)]
	public class ConsultarLoteRpsEnvio
	{
		public IdentificacaoPrestador Prestador;
		public string Protocolo;
	}
	
	[XmlType(Namespace = Abrasf.Ns)]
	[XmlRoot("ConsultarSituacaoLoteRpsEnvio", Namespace = Abrasf.Ns)]
	public class ConsultarSituacaoLoteRpsEnvio
	{
		public IdentificacaoPrestador Prestador;
		public string Protocolo;
	}
	
	// Created or declared by ConsultaNfse; the plug-in reads no field of them.
	[XmlType(Namespace = Abrasf.Ns)] public class CompNfse { }
	[XmlType(Namespace = Abrasf.Ns)] public class ConsultarLoteRpsRespostaLoteRps { }
	[XmlType(Namespace = Abrasf.Ns)] public class ConsultarSituacaoLoteRpsResposta { }
	[XmlType(Namespace = Abrasf.Ns)] public class SituacaoLoteRps { }
}
