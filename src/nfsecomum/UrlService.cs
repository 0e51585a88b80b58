namespace nfsecomum.NFSe
{
	public class UrlService
	{
		/// <summary>
		/// The address in appSettings under "codigoMunicipio.servico"; without one, the proxy's own
		/// default Url.
		/// </summary>
		static public string getEnderecoWebService(int codigoMunicipio, bool homologacao, System.Type proxy, string servico)
		{
			var endereco = System.Configuration.ConfigurationManager.AppSettings[codigoMunicipio + "." + servico];
			if (!string.IsNullOrEmpty(endereco))
				return endereco;
			return ((System.Web.Services.Protocols.SoapHttpClientProtocol)System.Activator.CreateInstance(proxy)).Url;
		}
	}
}
