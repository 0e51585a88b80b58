using System;
using System.Xml.Serialization;

namespace nfse_thema
{
	[Serializable]
	[XmlType(Namespace = "http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd", IncludeInSchema = false)]
	[System.CodeDom.Compiler.GeneratedCode("xsd", "2.0.50727.3038")]
	public enum ItemChoiceType
	{
		Cnpj,
		Cpf,
	}
	
	[Serializable]
	[XmlType(Namespace = "http://www.w3.org/2000/09/xmldsig#", IncludeInSchema = false)]
	[System.CodeDom.Compiler.GeneratedCode("xsd", "2.0.50727.3038")]
	public enum ItemsChoiceType
	{
		[XmlEnum("##any:")]
		Item,
		X509CRL,
		X509Certificate,
		X509IssuerSerial,
		X509SKI,
		X509SubjectName,
	}
	
	[Serializable]
	[XmlType(Namespace = "http://www.w3.org/2000/09/xmldsig#", IncludeInSchema = false)]
	[System.CodeDom.Compiler.GeneratedCode("xsd", "2.0.50727.3038")]
	public enum ItemsChoiceType1
	{
		[XmlEnum("##any:")]
		Item,
		PGPKeyID,
		PGPKeyPacket,
	}
	
	[Serializable]
	[XmlType(Namespace = "http://www.w3.org/2000/09/xmldsig#", IncludeInSchema = false)]
	[System.CodeDom.Compiler.GeneratedCode("xsd", "2.0.50727.3038")]
	public enum ItemsChoiceType2
	{
		[XmlEnum("##any:")]
		Item,
		KeyName,
		KeyValue,
		MgmtData,
		PGPData,
		RetrievalMethod,
		SPKIData,
		X509Data,
	}
	
	[Serializable]
	[System.CodeDom.Compiler.GeneratedCode("xsd", "2.0.50727.3038")]
	[XmlType(Namespace = "http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd", IncludeInSchema = false)]
	public enum ItemsChoiceType3
	{
		DataRecebimento,
		ListaMensagemRetorno,
		NumeroLote,
		Protocolo,
	}
}
